using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public sealed class SphereColliderScaleWaver : Waver
{
	[SerializeField] private float scaleFactor = 2f;
	private float startRadius;
	
	private SphereCollider collider;
	
	/// <summary>
	/// Get the sphere collider and save the start radius
	/// </summary>
	private void Awake()
	{
		collider = GetComponent<SphereCollider>();
		startRadius = collider.radius;
	}

	/// <summary>
	/// Change the sphere collider's radius between the start radius and the scaled radius
	/// </summary>
	protected sealed override void SetFactor(float factor)
	{
		if(!collider)
			return;
		
		// Factor 0 keeps the start radius and factor 1 multiplies it, e.g. 0.5 becomes 1 with the
		// default 2.
		collider.radius = Mathf.Lerp(startRadius, startRadius * scaleFactor, factor);
	}
}
