/*
 * Destroys each linked Destructible, passing it the attacker's transform (null when there is no
 * attacker), then removes this obstacle. BarrelJumper kills the player on touching one.
 */
using UnityEngine;

public sealed class BarrelObstacle : MonoBehaviour
{
	[SerializeField] private Destructible[] destructibles;

	public void Destroy(Entity attacker)
	{
		Transform trans = attacker ? attacker.transform : null;

		foreach(var destruct in destructibles)
		{
			destruct.Destroy(trans);
		}

		// The argument is a GameObject, not an Entity, so this resolves to
		// UnityEngine.Object.Destroy rather than recursing.
		Destroy(gameObject);
	}
}
