using UnityEngine;

/// <summary>
/// The rider of a bale challenge: stands on the bale, and jumps off it while a trick of the bale lasts in the air.
/// </summary>
public sealed class HalfpipePlayerController : MonoBehaviour
{
  [SerializeField] private Transform player;
  [SerializeField] private Transform balePos;
  [SerializeField] private Transform jumpPos;

  private float trickEndTime;

  public void AnimateTrick(float duration)
  {
    trickEndTime = Time.time + duration;
  }

  public void UpdatePlayer(BaleChallengeController controller)
  {
    bool jumping = !controller.isGrounded && Time.time < trickEndTime;
    player.position = jumping ? jumpPos.position : balePos.position;
  }
}
