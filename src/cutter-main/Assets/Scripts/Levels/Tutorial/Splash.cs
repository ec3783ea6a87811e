/*
 * Scales the splash uniformly by currentSpeed as a fraction of finalMovementSpeed, clamped between
 * zero and one.
 */
using UnityEngine;

public sealed class Splash : MonoBehaviour
{
	[SerializeField] private CubeMovementHandler movementHandler;
	
	public void Scale(float currentSpeed)
	{
		transform.localScale = Vector3.one * Mathf.InverseLerp(0, movementHandler.finalMovementSpeed, currentSpeed);
	}
}
