/*
 * When this object is damaged and its competitor's player has a y scale of at least 2 and the
 * competitor is not dead, a hit from a Player plays the hit-perk animation and lowers the
 * competitor's score by one through SetScore, passing the attacking player.
 */
using UnityEngine;

public sealed class BasketballSizedAttackReceiver: ExtendedEntity
{
  [SerializeField] private BasketballCompetitor competitor;
  
  protected sealed override void OnDamage(Entity attacker, Attacker.Data data)
  {
    if (competitor && competitor.player && (competitor.player.transform.localScale.y >= 2f) && !competitor.isDead)
    {
      if (attacker is Player player)
      {
        competitor.animator.Play("Armature|ArmatureHitActionPerk");
        competitor.SetScore(player, competitor.score - 1u);
      }
    }
  }
}
