using UnityEngine;

/// <summary>
/// Added to a player while it holds a ball (<see cref="BallCharger"/>): an attack shoots the ball at the player's
/// target with the state of the <see cref="activePowerBar"/>; being attacked drops it.
/// </summary>
public sealed class BallShooter: MonoBehaviour
{
  private BallCharger ball;
  private Player player;

  public PowerBar activePowerBar { get; private set; }

  public void Charge(BallCharger ball, PowerBar powerBar)
  {
    this.ball = ball;
    activePowerBar = powerBar;
    player = GetComponent<Player>();
  }

  public void ShootBall()
  {
    if (!ball || !(player.target is ExtendedEntity target)) { return; }

    PowerBar.State state = activePowerBar.state;
    ball.Shoot(player, target, state == PowerBar.State.Succeed ? PowerBar.State.Hit : state);
    Release();
  }

  public void DropBall()
  {
    if (!ball) { return; }

    ball.Drop();
    Release();
  }

  private void Release()
  {
    ball = null;
    Destroy(activePowerBar.gameObject);
    Destroy(this);
  }
}
