/*
 * Repeatedly stuns everything with a Stunnable that is inside this trigger. Trigger enter and exit
 * keep the set current. A coroutine started on enable stuns the whole set, waits time seconds and
 * repeats until disable stops it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public sealed class Stunner : MonoBehaviour {
    [SerializeField] bool groundedOnly = true;
    [SerializeField] float time = 0f;
    [SerializeField] float stunTime = 0f;

    Coroutine stunning = null;
    /// <summary>
    /// A set holds each Stunnable once, so one with several colliders inside is still stunned only
    /// once per pulse.
    /// </summary>
    HashSet<Stunnable> stunnables = new HashSet<Stunnable>();

    void OnTriggerEnter(Collider col) {
        Stunnable stun = col.GetComponent<Stunnable>();

        if (stun == null) {
            return;
        }

        stunnables.Add(stun);
    }

    void OnTriggerExit(Collider col) {
        Stunnable stun = col.GetComponent<Stunnable>();

        if (stun == null) {
            return;
        }

        stunnables.Remove(stun);
    }

    void OnEnable() {
        stunning = StartCoroutine(Stunning());
    }

    void OnDisable() {
        if (stunning == null) {
            return;
        }

        StopCoroutine(stunning);
        stunning = null;
    }

    IEnumerator Stunning() {
        // Built once per run, so a changed time applies only after the component is re-enabled.
        WaitForSeconds waiter = new WaitForSeconds(time);

        while (true) {
            foreach (Stunnable stunnable in stunnables) {
                if (groundedOnly) {
                    stunnable.GroundStun(stunTime);
                }
                else {
                    stunnable.Stun(stunTime);
                }
            }

            yield return waiter;
        }
    }
}
