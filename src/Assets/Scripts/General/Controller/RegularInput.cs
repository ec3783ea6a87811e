/*
 * Fires jump, attack and throw on fixed intervals, then passes the player to the next controller
 * in the chain if one is set.
 */
using UnityEngine;

public sealed class RegularInput : Controller
{
	[SerializeField]
	private float jumpWaitTime;

	[SerializeField]
	private float attackWaitTime;

	[SerializeField]
	private float throwWaitTime;

	private float jumpStartTime;

	private float attackStartTime;

	private float throwStartTime;

	/// <summary>
	/// A wait of zero or less disables the action. After firing, startTime moves on one interval
	/// but never stays behind fixedTime, so missed intervals do not fire in a burst. Example: start
	/// 0, wait 1 and time 3.5 fire once and set start to 3.5.
	/// </summary>
	private void TimedAction(ref float startTime, float waitTime, Utilities.Call call)
	{
		if (waitTime > 0f && startTime + waitTime < Time.fixedTime)
		{
			call();
			startTime += waitTime;
			if (startTime < Time.fixedTime)
			{
				startTime = Time.fixedTime;
			}
		}
	}

	protected sealed override void OnPlayerUpdate(Player player)
	{
		this.TimedAction(ref this.jumpStartTime, this.jumpWaitTime, delegate()
		{
			player.Jump(true);
		});
		this.TimedAction(ref this.attackStartTime, this.attackWaitTime, delegate()
		{
			player.Attack(true);
		});
		this.TimedAction(ref this.throwStartTime, this.throwWaitTime, delegate()
		{
			player.Throw(true);
		});
		if (this.nextInput)
		{
			this.nextInput.UpdatePlayer(player);
		}
	}
}
