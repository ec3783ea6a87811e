/*
 * While a collider whose parent Entity passes PlayerInfo.IsPlayer stays inside, writes this
 * trigger's area into StampferFight.self.activeArea.
 */
using UnityEngine;

public sealed class AreaChecker : MonoBehaviour
{
    [SerializeField]
    StampferFight.AttackArea area;
    void OnTriggerStay(Collider col)
    {
        if(PlayerInfo.IsPlayer(col.GetComponentInParent<Entity>() as Player))
        {
            StampferFight.self.activeArea = area;
        }
    }
}
