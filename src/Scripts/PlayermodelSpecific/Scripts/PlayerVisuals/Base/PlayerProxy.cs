/*
 * Passes each action, stun and death call from its object to the Player found among its parents in
 * Awake. The methods take only plain arguments and forward them unchanged.
 */
using UnityEngine;

public sealed class PlayerProxy : MonoBehaviour
{
    private Player player;

    private void Awake()
    {
        player = GetComponentInParent<Player>();
    }

    public void Jump(bool start)
    {
        player.Jump(start);
    }

    public void Attack(bool start)
    {
        player.Attack(start);
    }

    public void Throw(bool start)
    {
        player.Throw(start);
    }

    public void Special(bool start)
    {
        player.Special(start);
    }

    public void Stun(float time)
    {
        player.Stun(time);
    }

    public void GroundStun(float time)
    {
        player.GroundStun(time);
    }

    public void Kill()
    {
        player.Kill();
    }

    public void Die()
    {
        player.Die();
    }
}
