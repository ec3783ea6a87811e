/*
 * Watches a list of Stoneguy enemies each frame and removes dead ones. When the list is empty it
 * fires allDead, and the invoked flag stops later frames from firing it again.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class KillEvent : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> gegner;

    [SerializeField]
    private UltEvents.UltEvent allDead;

    bool invoked;

    private void Update()
    {
        for (int i = 0; i < gegner.Count; i++)
        {
            if (gegner[i].GetComponent<Stoneguy>().dead)
            {
                gegner.RemoveAt(i);
            }
        }
        if (gegner.Count == 0 && !invoked)
        {
            invoked = true;
            allDead.Invoke();
        }

    }
}
