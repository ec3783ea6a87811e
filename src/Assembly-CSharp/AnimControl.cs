/*
 * Drives a camera animation and two wheel animations from the main player's distance on the XZ
 * plane. At start it switches the player camera to this object.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public sealed class AnimControl : MonoBehaviour
{
    [SerializeField]
    private float cameraSpeed = 8f;
    [SerializeField]
    private float wheelMinSpeed = 1f;
    [SerializeField]
    private float wheelIncreaseSpeed = 0.1f;
    private GameObject player;
    private Animator anim;
    [SerializeField]
    private Animator wheelAnim;
    [SerializeField]
    private Animator wheel2Anim;

    private Transform _myTransform;

    void Start()
    {
        _myTransform = transform;
        player = PlayerInfo.GetMainPlayer().gameObject;
        anim = this.gameObject.GetComponent<Animator>();
        PlayerInfo.SwitchCameras(this.gameObject.transform, 0);
    }

    private void RefreshSpeed(Animator wheel, Vector2 playerPosition)
    {
        if (!wheel.gameObject.activeInHierarchy) return;
        float disToPlayer = Vector2.Distance(new Vector2(wheel.transform.position.x, wheel.transform.position.z), playerPosition);
        // Wheel speed rises linearly with distance. With the defaults, 20 units gives 20 × 0.1 + 1
        // = 3. Inactive wheels are skipped.
        wheel.speed = disToPlayer * wheelIncreaseSpeed + wheelMinSpeed;
    }

    private void FixedUpdate()
    {
        Vector2 playerPosition = new Vector2(player.transform.position.x, player.transform.position.z);
        RefreshSpeed(wheelAnim, playerPosition);
        RefreshSpeed(wheel2Anim, playerPosition);
        float distance = Vector2.Distance(playerPosition, new Vector2(_myTransform.position.x, _myTransform.position.z));
        // The camera animation slows as the player moves away: with a cameraSpeed of 8, a distance
        // of 4 gives speed 2.
        anim.speed = cameraSpeed / distance;
    }
}
