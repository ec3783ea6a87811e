/*
 * An empty marker component: EnableTargetOnTrigger and ObjectsDetector find jump targets by its
 * presence and enabled state.
 */
using UnityEngine;

public sealed class TargetObject : MonoBehaviour
{
}
