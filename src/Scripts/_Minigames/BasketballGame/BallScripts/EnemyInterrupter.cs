/*
 * Reacts to an attack on a basketball player. If a BallShooter sits on this same object, it drops
 * the ball and shows the steal sprite; otherwise it stuns the parent Player for stunTime and shows
 * the hit sprite. A coroutine keeps each sprite active for 0.75 seconds.
 */
using System.Collections;
using UnityEngine;

public sealed class EnemyInterrupter: MonoBehaviour
{
  [SerializeField] private float stunTime = 2f;
  [SerializeField] private GameObject spriteHit;
  [SerializeField] private GameObject spriteSteal;
  private Player player;
  private BasketballInput basketballInput;
  
  private void Awake()
  {
    player = GetComponentInParent<Player>();
    basketballInput = player.GetComponent<BasketballInput>();
  }

  public void OnAttacked() {
    BallShooter ballShooter = GetComponent<BallShooter>();
    if (ballShooter)
    {
      ballShooter.DropBall();
      PlayScoreSpriteAnimation(this.spriteSteal);
    } else
    {
      player.Stun(this.stunTime); 
      PlayScoreSpriteAnimation(this.spriteHit);
    }
  }

  private void PlayScoreSpriteAnimation(GameObject spriteAction) {
    StartCoroutine(PlayingScoreSpriteAnimation(spriteAction));
  }

  /// <summary>
  /// Overlapping calls on the same sprite each run their own coroutine, so the first one to finish
  /// hides the sprite.
  /// </summary>
  private IEnumerator PlayingScoreSpriteAnimation(GameObject spriteAction) {
     spriteAction.SetActive(true);
      yield return new WaitForSeconds(0.75f);
      spriteAction.SetActive(false);
  }
}
