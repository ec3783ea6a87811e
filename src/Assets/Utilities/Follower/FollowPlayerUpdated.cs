/*
 * On each physics step, lerps this object toward the main player's position plus an offset in the
 * player's own axes: an offset of (0, 2, -3) means 2 up and 3 behind.
 */
using UnityEngine;

public sealed class FollowPlayerUpdated : MonoBehaviour
{
    public float strength = 1;
    public Vector3 offset;

    private void FixedUpdate()
    {
        var player = PlayerInfo.GetMainPlayer();

        Transform cam = player.transform;
        Vector3 pos = cam.position + (offset.x * cam.right) + (offset.y * cam.up) + (offset.z * cam.forward);
        transform.position = Vector3.Lerp(transform.position, pos, Utilities.HalfTimeFactor(strength, Time.fixedDeltaTime));
    }
}
