/*
 * Sends a player who enters this trigger to the linked goal teleporter. The player's offset,
 * velocity and facing carry over through the rotation between the two teleporters. The goal
 * records the arriving player in disabledPlayer, so its own trigger does not send them straight
 * back. That record clears when the player leaves the goal's trigger. The player's camera
 * controller is moved and turned by the same amounts.
 */
using UnityEngine;

public class InstantTeleporter : MonoBehaviour {
    [SerializeField] private InstantTeleporter goal;
    [SerializeField] private Player disabledPlayer { get; set; }

    private void OnTriggerEnter(Collider col) {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if (player == null) return;
        if (disabledPlayer == player) return;
        Teleport(player);
    }

    private void OnTriggerExit(Collider col) {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if (player == null) return;
        if (disabledPlayer == player) disabledPlayer = null;
    }

    protected virtual void SetPosition(Player player) {
        goal.disabledPlayer = player;
        // Rotation that turns this teleporter's orientation into the goal's.
        var rotDelta = goal.transform.rotation * Quaternion.Inverse(transform.rotation);
        Vector3 relativePos = player.transform.position - transform.position;
        var rotatedRelativePos = rotDelta * relativePos;
        // Target is goal position plus the rotated offset; subtracting transform.position +
        // relativePos, which is the player's position, leaves the needed displacement.
        var moveDelta = goal.transform.position + rotatedRelativePos - transform.position - relativePos;
        // Adds the difference between rotated and current velocity, so the velocity turns with the
        // player.
        player.body.Accelerate(rotDelta * player.body.velocity - player.body.velocity);
        player.body.Move(moveDelta);
        player.body.Rotate(rotDelta);

        var data = PlayerInfo.GetPlayer(player);
        if (data == null) return;
        Vector3 cameraPosDelta = data.cameraController.transform.position - player.transform.position;
        // Rotates the camera's offset from the player as well as moving it, so the camera keeps
        // its relative placement.
        data.cameraController.transform.position += moveDelta + rotDelta * cameraPosDelta - cameraPosDelta;
        data.cameraController.transform.rotation *= rotDelta;
    }

    public void Teleport(Player player) {
        if (!goal) return;
        SetPosition(player);
    }
}
