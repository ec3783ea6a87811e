/*
 * When the player touches this collider, makes its body kinematic, sets PlayerInfo.blocked, lowers
 * the player for the set duration and then respawns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ####################################################################
// #################### Region: SinkIn ########################
// ####################################################################

#region Region: SinkIn 
public sealed class SinkInPlayer : MonoBehaviour
{
    [SerializeField] private float speed = 1.0f;
    [SerializeField] private float duration = 1.0f;
    private void OnCollisionEnter(Collision collision)
    {
        // The as cast yields null for any Entity that is not a Player.
        var player = collision.transform.GetComponentInParent<Entity>() as Player;

        if (PlayerInfo.IsPlayer(player))
        {
            player.body.isKinematic = true;
            PlayerInfo.blocked = true;
            // The coroutine runs on the player, so it keeps going after this component is
            // destroyed, and destroying it makes the trap fire once.
            player.StartCoroutine(Sinking(player, speed, duration));
            Destroy(this);
        }
    }

    private static IEnumerator Sinking(Player player, float speed, float duration)
    {
        var startTime = Time.time;

        do
        {
            // Translate uses the player's local axes; with speed 1 and duration 1 it sinks about
            // one unit, and the do-while moves it for at least one frame.
            player.transform.Translate(Vector3.down * Time.deltaTime * speed);
            yield return null;

        } while (Time.time < startTime + duration);

        PlayerInfo.Respawn();
    }
}
#endregion
