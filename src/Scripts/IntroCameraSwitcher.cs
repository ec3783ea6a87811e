/*
 * Points the current player's camera controller at target with targetDuration, and does nothing
 * when PlayerInfo returns no player.
 */
using UnityEngine;

public sealed class IntroCameraSwitcher : MonoBehaviour {
    [SerializeField] private Transform target;
    [SerializeField] private float targetDuration;

    public void SwitchCamera() {
        var playerInfo = PlayerInfo.GetPlayer();
        if (playerInfo == null) return;
        var controller = playerInfo.cameraController;
        controller.target = target;
        controller.targetDuration = targetDuration;
    }
}
