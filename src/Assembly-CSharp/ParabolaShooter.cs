/*
 * A ball the player touches rides along with them while a power bar measures the shot, then flies
 * along a parabola to the target when the player attacks. OnTriggerEnter hides the ball and
 * attaches the bar to the player. FixedUpdate follows the player and releases the shot, and
 * ShootAction runs the flight. isGreen and isDirect keep the bar's result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public sealed class ParabolaShooter : MonoBehaviour
{
    [SerializeField]
    private bool isStadtRally = false;
    [SerializeField]
    private GameObject powerBar;

    public GameObject cacheBar { get; set; }

    [SerializeField]
    private float angleMultiplier_Responsive = 15.2f;
    [SerializeField]
    private float velocity = 50f;
    [SerializeField]
    private Transform target;

    [SerializeField]
    private float invertedDistanceFactor = 0.5f;

    private float firingAngle;
    private float flightDuration;
    private float targetRange;

    public bool isDirect { get; set; }

    private bool isShooted = false;
    private Player currentPlayer = null;
    private bool isCacheBar = false;
    public bool isGreen { get; set; }

    void OnTriggerEnter(Collider col)
    {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if (!player)
            return;

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<SphereCollider>().enabled = false;

        currentPlayer = player;

        // The bar is instantiated only when none exists and isCacheBar is still false, and it is
        // pinned to the player's center through PseudoParent.
        if (!cacheBar)
        {
            if (!isCacheBar)
            {
                cacheBar = Instantiate(powerBar, currentPlayer.transform.position, Quaternion.identity);
            }
            isCacheBar = true;
            cacheBar.GetComponent<PseudoParent>().SetParent(player.center);
        }
    }

    private void FixedUpdate()
    {
        if (!currentPlayer) return;

        if (isStadtRally)
        {
            // In city-rally mode the bar children scale with invertedDistanceFactor over the
            // distance to the parent's fifth child. A factor of 0.5 at 2 units gives 0.25, and the
            // second child gets 1/2 = 0.5. From a ratio of 0.83 upward, they are held at 0.85 and
            // 0.33.
            if (invertedDistanceFactor / Vector3.Distance(transform.position, transform.parent.transform.GetChild(4).position) < 0.83f)
            {
                cacheBar.transform.GetChild(0).gameObject.transform.GetChild(1).localScale = new Vector3(invertedDistanceFactor / Vector3.Distance(transform.position, transform.parent.transform.GetChild(4).position), 0.25f, 0.25f);
                cacheBar.transform.GetChild(0).gameObject.transform.GetChild(2).localScale = new Vector3(1 / Vector3.Distance(transform.position, transform.parent.transform.GetChild(4).position), 0.25f, 0.25f);
            }
            else
            {
                cacheBar.transform.GetChild(0).gameObject.transform.GetChild(1).localScale = new Vector3(0.85f, 0.25f, 0.25f);
                cacheBar.transform.GetChild(0).gameObject.transform.GetChild(2).localScale = new Vector3(0.33f, 0.25f, 0.25f);
            }
        }

        transform.position = currentPlayer.transform.position;

        if (currentPlayer.GetComponent<DefaultPlayer>().isAttacking && !isShooted)
        {
            // Clearing the player stops the following; together with isShooted, this prevents a
            // second release.
            currentPlayer = null;

            GetComponent<TrailRenderer>().enabled = true;
            // Any bar state but Fail counts as green; only Direct counts as direct.
            isGreen = cacheBar.GetComponent<PowerBar>().state != PowerBar.State.Fail;
            isDirect = cacheBar.GetComponent<PowerBar>().state == PowerBar.State.Direct;
            Destroy(cacheBar.gameObject);

            StartCoroutine(ShootAction(transform, new OffsetTransform(target.transform)));
            isShooted = true;
        }
    }

    IEnumerator ShootAction(Transform transform, OffsetTransform target)
    {
        var renderer = GetComponent<MeshRenderer>();
        renderer.enabled = true;

        Rigidbody rigidbody = transform.gameObject.GetComponent<Rigidbody>();
        if (rigidbody)
        {
            // The rigidbody is kinematic during the flight, so physics does not move it while the
            // parabola sets its position; it is restored on landing.
            rigidbody.isKinematic = true;
        }

        yield return Utilities.VelocityParabolaMovement(transform, target, Vector3.up, velocity);

        if (rigidbody)
        {
            rigidbody.isKinematic = false;
        }

        renderer.enabled = true;
    }
}
