/*
 * On stand entry, snaps the player to the goal transform, zeroes its velocity and blocks player
 * input through PlayerInfo. A coroutine on this object lifts the block 0.2 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class StartClimbing : MonoBehaviour, StandAction
{
    [SerializeField]
    private Transform goal = null;

    IEnumerator ReactivateControls()
    {
        yield return new WaitForSeconds(0.2f);
        PlayerInfo.blocked = false;
    }

    public void OnStandEnter(BaseMovingPlayer who)
    {
        who.transform.position = goal.position;
        who.transform.rotation = goal.rotation;
        who.body.velocity = Vector3.zero;
        PlayerInfo.blocked = true;
        StartCoroutine(ReactivateControls());
    }

    public void OnStandExit(BaseMovingPlayer who) { }
}
