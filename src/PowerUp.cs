using UltEvents;
using System.Collections;
using UnityEngine;

/// <summary>
/// Allows the player to get a boost through this item.
/// 
/// Uses: Power-up script to make code shorter
/// 
/// Type: Normal
/// 
/// Reason: All code actually strictly logic.
/// </summary>
public abstract class PowerUp : MonoBehaviour
{
	[SerializeField]
	private float powerTime = 5;
	[SerializeField]
	private bool playerOnly = true;

	[SerializeField]
	private UltEvent collectEvent;

	/// <summary>
	/// Start, then hold for powerTime seconds, then stop. Stop must undo exactly what start
	/// applied.
	/// </summary>
	private IEnumerator RunPower(Player player)
	{
		yield return StartingPower(player);
		yield return new WaitForSeconds(powerTime);
		yield return StoppingPower(player);
	}

	protected abstract IEnumerator StartingPower(Player player);
	protected abstract IEnumerator StoppingPower(Player player);

	//called when another object enters the triggers
	protected void OnTriggerEnter(Collider col)
	{
		var player = col.GetComponentInParent<Entity>() as Player;
		// When playerOnly is off, any object still triggers collectEvent and destruction. The
		// power itself runs only if a Player was found.
		if (playerOnly && !PlayerInfo.IsPlayer(player)) return;
		if (player)
		{
			// The coroutine runs on the player so it outlives this object, which is destroyed
			// right after. Coroutines stop when their host object is destroyed.
			player.StartCoroutine(RunPower(player));
		}
		collectEvent.Invoke();
		Destroy(gameObject);
	}
}

/// <summary>
/// Allows the player to change the size of the player.
/// 
/// Uses: Main power-up script
/// 
/// Type: Special
/// 
/// Reason: Currently really limitted, but can be used to increase the player
///   size. Should work when no collision is there.
/// </summary>
public sealed class SizePowerUp : PowerUp
{
	[SerializeField]
	private float growDuration = 1;
	[SerializeField]
	private float shrinkDuration = 1;
	[SerializeField]
	private float sizeFactor = 2;

	//scales the player
	private IEnumerator Scaling(Player player, float duration, float scaleFactor)
	{
		float startTime = Time.fixedTime;
		Vector3 startScale = player.transform.localScale;
		// The target is relative to the scale at start, so shrinking by 1 / sizeFactor undoes
		// growing. With factor 2: 1 to 2, then back to 1.
		Vector3 endScale = player.transform.localScale * scaleFactor;
		while (Time.fixedTime < startTime + duration)
		{
			//scales the overall scale of the player
			player.transform.localScale =
				Vector3.Lerp(startScale, endScale, (Time.fixedTime - startTime) / duration);
			yield return Utilities.yieldFixedUpdate;
		}
		// Lands exactly on the target, since the last lerp step stops short of 1.
		player.transform.localScale = endScale;
	}

	protected sealed override IEnumerator StartingPower(Player player)
	{
		yield return Scaling(player, growDuration, sizeFactor);
	}

	protected sealed override IEnumerator StoppingPower(Player player)
	{
		yield return Scaling(player, shrinkDuration, 1 / sizeFactor);
	}
}

/// <summary>
/// Allows the player to slow down all enemy entities.
/// 
/// Uses: Main power-up script
/// 
/// Type: Special
/// 
/// Reason: Currently, it is a really weird implementation that should
///   work for now. Would need to be genraalized in the future for more
///   actions.
/// </summary>
public sealed class SlowDownPowerUp : PowerUp
{
	[SerializeField]
	private float speedFactor = 0.5f;

	protected sealed override IEnumerator StartingPower(Player player)
	{
		// FindObjectsOfTypeAll also returns prefabs and assets. scene.IsValid keeps only scene
		// instances, inactive ones included.
		foreach (var enemy in Resources.FindObjectsOfTypeAll<DefaultPlayer>())
		{
			if (enemy.gameObject.scene.IsValid() && player != enemy)
			{
				enemy.speedFactor = enemy.speedFactor * speedFactor;
			}
		}

		yield break;
	}

	protected sealed override IEnumerator StoppingPower(Player player)
	{
		foreach (var enemy in Resources.FindObjectsOfTypeAll<DefaultPlayer>())
		{
			if (enemy.gameObject.scene.IsValid() && player != enemy)
			{
				// Dividing by the same factor restores the speed. With 0.5: 1 becomes 0.5, then 1
				// again.
				enemy.speedFactor = enemy.speedFactor / speedFactor;
			}
		}

		yield break;
	}
}

/// <summary>
/// Allows the player to increase his movement speed.
/// 
/// Uses: Main Power-up script
/// 
/// Type: Special
/// 
/// Reason: Currently, it is a really weird implementation that should
///   work for now. Would need to be genraalized in the future for more
///   actions.
/// </summary>
public sealed class SpeedPowerUp : PowerUp
{
	[SerializeField]
	private float speedFactor = 2;

	protected sealed override IEnumerator StartingPower(Player player)
	{
		if (player is DefaultPlayer p)
		{
			// Multiplied here and divided on stop, so repeated pickups stack and unwind in pairs.
			p.speedFactor = p.speedFactor * speedFactor;
		}

		yield break;
	}

	protected sealed override IEnumerator StoppingPower(Player player)
	{
		if (player is DefaultPlayer p)
		{
			p.speedFactor = p.speedFactor / speedFactor;
		}

		yield break;
	}
}

/// <summary>
/// Allows the player to collect targets.
/// 
/// Uses: Main Power-up script
/// 
/// Type: Special
/// 
/// Reason: Currently, I think this feature should be modified so that the player
///   does not need to hunt after the targets.
/// </summary>
public sealed class TargetPowerUp : PowerUp
{
	/// <summary>
	/// Start and stop do nothing, so this power-up acts only through collectEvent and being
	/// destroyed.
	/// </summary>
	protected sealed override IEnumerator StartingPower(Player player)
	{
		yield break;
	}

	protected sealed override IEnumerator StoppingPower(Player player)
	{
		yield break;
	}
}
