using UnityEngine;

public sealed class PositionWaver : Waver
{
	[SerializeField] private Space space = Space.Self;

	public Vector3 offset = default;
	
	[SerializeField] private bool bidirectional = default;
	
	private Vector3 startPosition;
	
	private Rigidbody rigidbody;
	
	private bool useSmoothOffset = false;
	private Vector3 smoothOffset = default;
	
	private Transform _myTransform;
	
	/// <summary>
	/// Get the transform and rigidbody of this object
	/// </summary>
	private void Awake()
	{
		_myTransform = transform;
		rigidbody = GetComponent<Rigidbody>();
		
		// Without a parent there is nothing to be relative to, so the waver falls back to world
		// space.
		if(!_myTransform.parent)
			space = Space.World;
		
		if(space == Space.Self)
		{
			// In Self space the start is kept relative to the parent's position, so it follows a
			// moving parent.
			startPosition = _myTransform.position - _myTransform.parent.position;
		}
		else
			startPosition = _myTransform.position;
	}

	public void SetNewStartPoint()
	{
		rigidbody = GetComponent<Rigidbody>();

		if(!_myTransform.parent)
			space = Space.World;
		
		if(space == Space.Self)
		{
			startPosition = _myTransform.position - _myTransform.parent.position;
		}
		else
			startPosition = _myTransform.position;
	}
	
	/// <summary>
	/// Sets the offset from start position
	/// </summary>
	/// <param name="offset"></param>
	public void SetOffset(Vector3 offset)
	{
		useSmoothOffset = false;
		this.offset = offset;
	}
	
	public void SetSmoothOffset(Vector3 offset)
	{
		this.smoothOffset = offset;
		useSmoothOffset = true;
	}
	
	/// <summary>
	/// If there is no rigidbody, change the position of the object, else change the position of the rigidbody
	/// </summary>
	protected sealed override void SetFactor(float factor)
	{
		if(useSmoothOffset)
			offset = Vector3.Lerp(offset, smoothOffset, 0.02f);

		Vector3 myOffset = offset;
		Vector3 start = startPosition;
		
		if(space == Space.Self)
		{
			// The offset is scaled by localScale and turned by the object's rotation before use.
			myOffset = _myTransform.rotation * Vector3.Scale(myOffset, _myTransform.localScale);
			start = _myTransform.parent.position + start;
		}
		
		if(bidirectional)
			factor = factor * 2 - 1;

		var goal = start + myOffset * factor;

		if(rigidbody)
			rigidbody.MovePosition(goal);
		else
			_myTransform.position = goal;
	}
}
