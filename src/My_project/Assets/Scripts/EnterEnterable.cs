/*
 * Lets an event make the main player enter this object's Enterable, then clears
 * PlayerInfo.blocked.
 */
using UnityEngine;

[RequireComponent(typeof(Enterable))]
public sealed class EnterEnterable : MonoBehaviour
{
    public void Enter()
    {
        gameObject.GetComponent<Enterable>().Enter(PlayerInfo.GetMainPlayer());
        PlayerInfo.blocked = false;
    }
}
