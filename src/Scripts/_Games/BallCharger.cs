/*
 * A free ball is taken by the first player whose collider enters its trigger. It turns kinematic
 * and sits at the player's center as its child, and a PowerBar copy and a BallShooter are added.
 * BallShooter then calls Shoot or Drop, and each one returns the ball under field, the parent
 * remembered at pickup. Shoot flies a parabola to the target; only Drop frees the ball and
 * restores physics.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A ball on the basketball field: a player who touches it while it lies free takes it (a <see cref="BallShooter"/>
/// with its <see cref="PowerBar"/>), shoots it at a target, or drops it again.
/// </summary>
[RequireComponent(typeof(BallInfo), typeof(Rigidbody))]
public sealed class BallCharger: MonoBehaviour
{
  [SerializeField] private PowerBar powerBar;
  [SerializeField] private float shootHeight = 3f;
  [SerializeField] private float shootDuration = 1f;

  private BallInfo info;
  private Rigidbody body;
  private TrailRenderer trail;
  private Transform field;
  private bool free = true;

  private void Awake()
  {
    info = GetComponent<BallInfo>();
    body = GetComponent<Rigidbody>();
    trail = GetComponent<TrailRenderer>();
  }

  private void OnTriggerEnter(Collider col)
  {
    if (!free) { return; }
    Player player = col.GetComponentInParent<Entity>() as Player;
    // A player already holding a ball has a BallShooter and can't take another.
    if (!player || player.GetComponent<BallShooter>()) { return; }

    free = false;
    field = transform.parent;
    body.isKinematic = true;
    transform.position = player.center.position;
    PowerBar bar = Instantiate(powerBar, player.center.position + Vector3.up, Quaternion.identity);
    bar.transform.SetParent(player.transform);
    transform.SetParent(player.transform);
    player.gameObject.AddComponent<BallShooter>().Charge(this, bar);
  }

  public void Shoot(Player shooter, ExtendedEntity target, PowerBar.State state)
  {
    info.shooter = shooter;
    info.state = state;
    transform.SetParent(field);
    if (trail) { trail.enabled = true; }
    StartCoroutine(Flying(target));
  }

  private IEnumerator Flying(ExtendedEntity target)
  {
    yield return Utilities.ParabolaMovement(transform, target.center, Vector3.up * shootHeight, shootDuration);
    // Unity's null check skips a target destroyed mid-flight.
    if (target) { target.OnBallEnter(info); }
  }

  public void Drop()
  {
    transform.SetParent(field);
    body.isKinematic = false;
    free = true;
  }
}
