/*
 * An Entity subtype that declares no members of its own.
 */
using UnityEngine;

public sealed class IceRegion : Entity { }
