using UnityEngine;

public sealed class PositionRumbleWaver : Waver
{
	[SerializeField] private Space space = Space.Self;
    [SerializeField] private float speed = 1, rumbleStrength = 1;
    [SerializeField] private Vector3 maxOffset = new Vector3( 0, 1, 0 );
    private float offset;

	private Vector3 startPosition;
	
	private float rumbleOffset;
	
	private Transform _myTransform;

	/// <summary>
	/// Get this transform and starting position
	/// </summary>
	private void Awake()
	{
		_myTransform = transform;
		
		startPosition = _myTransform.position;
	}
	
    /// <summary>
    /// Offest the position of the object
    /// </summary>
    void Update()
    {
        // The full travel takes |maxOffset| / speed seconds, e.g. |maxOffset| 2 and speed 1 take 2
        // seconds.
        var factor = offset / maxOffset.magnitude;

        if ((factor * speed) < 1)
        {
            offset += Time.deltaTime;
            var local = speed * factor * maxOffset + rumbleOffset * maxOffset.normalized;

	        if(space == Space.Self)
		        local = _myTransform.rotation * local;

	        _myTransform.position = startPosition + local;
        }
        else
        {
            // Once the travel is complete the object rests at maxOffset and the rumble no longer
            // applies.
            _myTransform.position = startPosition + (space == Space.Self ? _myTransform.rotation * maxOffset : maxOffset);
        }
    }

    /// <summary>
    /// Get a value for position waver between -1 and 1 for the rumble effect
    /// </summary>
    protected sealed override void SetFactor(float factor)
    {
        // Maps factor 0..1 to -rumbleStrength..+rumbleStrength along maxOffset's direction.
        rumbleOffset = (factor * 2 - 1) * rumbleStrength;
    }
}
