/*
 * Eases the target transform toward a point one unit behind the main player, plus a world-space
 * offset, on each physics step.
 */
using UnityEngine;

public sealed class FollowPlayer : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    [SerializeField]
    private new Rigidbody rigidbody;
    [SerializeField]
    private float speedStrength = 4;
    [SerializeField]
    private Vector3 offset;

    private float timeCounter;

    private void Start() {
        Player player = PlayerInfo.GetMainPlayer();
        Vector3 dir = player.transform.forward.normalized;
        // Places the target one unit behind the player before the first physics step.
        target.position = player.transform.position - dir;
    }

    private void FixedUpdate() {
        timeCounter += Time.deltaTime;

        var player = PlayerInfo.GetMainPlayer();
        Vector3 plPos = player.transform.position;
        Vector3 plDir = player.transform.forward.normalized;

        Vector3 wantedPos = plPos + offset - plDir;
        // Moves by the remaining gap scaled by Utilities.HalfTimeFactor of speedStrength and the
        // fixed step.
        target.transform.position += (wantedPos - target.position) * Utilities.HalfTimeFactor(speedStrength, Time.fixedDeltaTime);
    }
}
