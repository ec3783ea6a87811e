using UnityEngine;

public sealed class DirectionalScaleWaver : Waver
{
	private Vector3 startScale;
	private Vector3 scaledScale;
	
	[SerializeField] private Vector3 scaleFactor = Vector3.one;
	
	private Transform _myTransform;
	
	/// <summary>
	/// Cache this object's transform, get the original scale and calculate the scaled scale
	/// </summary>
	private void Awake()
	{
		_myTransform = transform;
		
		startScale = _myTransform.localScale;
		// Multiplies per axis, e.g. start (2,1,1) with scaleFactor (1,3,1) gives (2,3,1) at factor
		// 1.
		scaledScale = Vector3.Scale(startScale, scaleFactor);
	}
	
	/// <summary>
	/// Scale the object between the start scale and the scaled scale
	/// </summary>
	/// <param name="factor"></param>
	protected sealed override void SetFactor(float factor)
	{
		_myTransform.localScale = Vector3.Lerp(startScale, scaledScale, factor);
	}
}
