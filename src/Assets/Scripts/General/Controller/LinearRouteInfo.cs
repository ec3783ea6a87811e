/*
 * Holds TargetInput data and an UltEvent, set in the Inspector; no logic.
 */
using UltEvents;
using UnityEngine;

public sealed class LinearRouteInfo : MonoBehaviour
{
	public TargetInput.Data data;

	public UltEvent reachEvent;
}
