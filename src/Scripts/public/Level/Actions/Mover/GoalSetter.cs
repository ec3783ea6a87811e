using UnityEngine;

#pragma warning disable IDE0090

public sealed class GoalSetter : MonoBehaviour
{
	[SerializeField]
	Entity goal = null; // The goal that shall be given to a potential target

	void OnTriggerEnter(
		Collider col
	)
	{
		var player = col.GetComponentInParent<Entity>() as Player; // Check if the collider is a player
		if(player == null)
		{
			return;
		}
		// This overwrites the player's current target each time they enter.
		player.target = goal;
	}
}
