/*
 * When this trigger, part of an IceMissile, meets a collider closer to the player than itself, the
 * missile's speed drops by 0.5, again on every such entry.
 */
using UnityEngine;

public sealed class NoOverlap : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        IceMissile missile = GetComponentInParent<IceMissile>();

        if (!missile) return;

        PlayerInfo.Data pdata = PlayerInfo.GetPlayer();


        var dist = Vector3.Distance(transform.position, pdata.player.transform.position);

        var distfriend = Vector3.Distance(other.transform.position, pdata.player.transform.position);

        if (dist > distfriend)
        {
            missile.SlowDown(-0.5f);
        }

        
    }
}
