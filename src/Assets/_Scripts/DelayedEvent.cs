/*
 * Invokes a serialized event after a given delay using a coroutine. A new request cancels any
 * pending one, so only the latest delay fires.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

/// <summary>
/// Beschreibt ein verzögertes Ausführen eines Events.
/// </summary>
public sealed class DelayedEvent : MonoBehaviour
{
    [SerializeField]
    private UltEvent theEvent;

    private Coroutine invokingDelayed;

    public void InvokeDelayed(float delay)
    {
        // StartCoroutine cannot run on an inactive object, so calls are ignored then.
        if (!gameObject.activeInHierarchy)
            return;
        if (invokingDelayed != null)
            StopCoroutine(invokingDelayed);
        invokingDelayed = StartCoroutine(InvokingDelayed(delay));
    }

    private System.Collections.IEnumerator InvokingDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        theEvent.Invoke();
        invokingDelayed = null;
    }
}
