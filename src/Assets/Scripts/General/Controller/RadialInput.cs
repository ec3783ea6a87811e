/*
 * Wanders a player to random points within movementRadius of origin, or of player.origin when no
 * origin is assigned, using the same serialized Data for every point. The first target is this
 * component's own position.
 */
using UnityEngine;

public sealed class RadialInput : TargetInput
{
	[SerializeField]
	private float movementRadius;

	private Vector3 target;

	[SerializeField]
	private TargetInput.Data data;

	[SerializeField]
	private Transform origin;

	private Vector3 RandomPosInCircle(Player player)
	{
		return Utilities.RandomPosInCircle(this.origin ? this.origin.position : player.origin, this.movementRadius, player.transform.forward, player.transform.right);
	}

	private void Awake()
	{
		this.target = base.transform.position;
	}

	protected sealed override void NextTarget(Player player)
	{
		this.target = this.RandomPosInCircle(player);
	}

	protected sealed override TargetInput.Data currentData
	{
		get
		{
			return this.data;
		}
	}

	protected sealed override Vector3 currentTarget
	{
		get
		{
			return this.target;
		}
	}
}
