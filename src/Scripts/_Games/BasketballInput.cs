/*
 * Drives a computer-controlled basketball competitor on each player update. While its competitor's
 * player carries a BallShooter, it waits timeToShoot seconds, then picks a target power-bar state
 * with two random rolls and attacks as soon as the active bar shows that state. Without a
 * BallShooter it walks toward the nearest ball, or back toward its origin when the game has no
 * balls. A stunned player skips the update, and the static PlayerInfo.blocked flag freezes
 * movement.
 */
using UnityEngine;

public sealed class BasketballInput: Controller
{
  [System.Serializable]
  public enum Team { None, Player, Enemy, }
  public Team basketballTeam;
  
  /// <summary>
  /// Chance that a shot aims for a scoring bar state (Direct or Succeed) instead of Fail.
  /// </summary>
  [SerializeField, Range(0f, 1f)] private float hitRatio = 0.5f;
  /// <summary>
  /// Share of scoring shots that aim for Direct; for example hitRatio 0.5 and directRatio 0.5 give
  /// 25% Direct, 25% Succeed and 50% Fail.
  /// </summary>
  [SerializeField, Range(0f, 1f)] private float directRatio = 0.5f;
  [SerializeField] private float timeToShoot;
  
  private BasketballCompetitor competitor;
  private int attackCount;
  /// <summary>
  /// expectedState and isShooting keep one roll alive across updates until the bar matches, so each
  /// shot is rolled only once.
  /// </summary>
  private PowerBar.State expectedState;
  private bool isShooting;
  private float ballStartTime;
  
  private void Awake()
  {
    this.competitor = GetComponentInParent<BasketballCompetitor>();
  }

  protected sealed override void OnPlayerUpdate(Player player)
  {
    if (player.isStunned) { return; }
    if (PlayerInfo.blocked)
    {
      player.absoluteMovement = Vector3.zero;
      return;
    }
    BallShooter ballShooter = competitor.player.GetComponent<BallShooter>();
    if (ballShooter)
    {
      // Example: if no BallShooter was last seen at fixedTime 10 and timeToShoot is 2, rolling and
      // attacking start at fixedTime 12.
      if (ballStartTime + this.timeToShoot <= Time.fixedTime)
      {
        if (!isShooting)
        {
          float hitState = Random.Range(0f, 1f);
          if (hitState < hitRatio) { expectedState = (Random.Range(0f, 1f) < directRatio) ? PowerBar.State.Direct : PowerBar.State.Succeed; }
          else { expectedState = PowerBar.State.Fail; }
          isShooting = true;
        }
        if (ballShooter.activePowerBar.state == expectedState)
        {
          player.Attack(true);
          isShooting = false;
        }
      }
    } else
    {
      // Refreshed on every update without a ball, so the shooting delay counts from about the
      // moment the ball is picked up.
      ballStartTime = Time.fixedTime;
      if (player.GetComponent<DefaultPlayer>().isAttacking)
      {
        player.absoluteMovement = Vector3.zero;
        return;
      }
      if (competitor.game.balls.Count == 0)
      {
        float distance = Vector3.Distance(player.origin, player.transform.position);
        // Within one unit of the origin the competitor stops instead of moving on.
        player.absoluteMovement = distance > 1f ? (player.origin - player.transform.position).normalized : Vector3.zero;
      } else
      {
        BallCharger ballToGo = SearchForNearestBall(player);
        // When every entry in the list has been destroyed, the search returns null and
        // absoluteMovement keeps its previous value.
        if (ballToGo)
        {
          player.absoluteMovement = (ballToGo.transform.position - player.transform.position).normalized;
        }
      }
    }
  }

  /// <summary>
  /// Linear scan of game.balls that skips destroyed entries through Unity's bool check; the strict
  /// comparison keeps the earlier ball on ties, and an empty list returns null.
  /// </summary>
  private BallCharger SearchForNearestBall(Player player)
  {
    BallCharger nearestBall = null;
    float distance = Mathf.Infinity;

    foreach (BallCharger ball in competitor.game.balls)
    {
      if (ball)
      {
        float calculatedDist = Vector3.Distance(player.transform.position, ball.transform.position);
        if (calculatedDist < distance)
        {
          nearestBall = ball;
          distance = calculatedDist;
        }
      }
    }

    return nearestBall;
  }
}
