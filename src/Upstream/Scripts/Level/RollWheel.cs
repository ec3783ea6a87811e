/*
 * Rotates a wheel under a standing player in step with the player's velocity across the wheel's
 * right axis and reports each step's rolled distance through speedSetter. It can also move the
 * player along with the roll and cancel their sideways drift.
 */
using UltEvents;
using UnityEngine;

public sealed class RollWheel : MonoBehaviour, StandAction
{
	[System.Serializable]
	public sealed class SpeedEvent : UltEvent<float>
	{
	}

	private Player stander;

	[SerializeField]
	private float speedModifier = 1f;

	[SerializeField]
	private float radius = 1f;

	[Range(0f, 1f)]
	[SerializeField]
	private float lockDirection = 0.5f;

	[SerializeField]
	private SpeedEvent speedSetter;

	[Range(0f, 1f)]
	[SerializeField]
	private float lockSide;

	public void OnStandEnter(BaseMovingPlayer who)
	{
		stander = who;
	}

	public void OnStandExit(BaseMovingPlayer who)
	{
		if (stander == who)
		{
			stander = null;
		}
		// speedSetter gets 0 on any exit, even when the leaving player is not the current stander.
		speedSetter.Invoke(0f);
	}

	private void FixedUpdate()
	{
		if ((bool)stander)
		{
			// num is the distance rolled this physics step: the velocity crossed with the player's
			// up, taken along the wheel's right axis.
			float num = Vector3.Dot(Vector3.Cross(stander.body.velocity, stander.transform.up), base.transform.right) * Time.fixedDeltaTime;
			// Distance over radius gives radians, and 57.29578 converts them to degrees, so 1 unit
			// on a radius of 1 turns about 57.3 degrees.
			float angle = num / radius * 57.29578f;
			base.transform.Rotate(Vector3.right, angle * speedModifier);
			speedSetter.Invoke(num);
			if (lockDirection > 0f)
			{
				stander.transform.position += Vector3.Cross(base.transform.right, stander.transform.up) * num * lockDirection;
			}
			if (lockSide > 0f)
			{
				stander.transform.position -= Vector3.Project(stander.body.velocity, base.transform.right) * Time.fixedDeltaTime * lockSide;
			}
		}
	}
}
