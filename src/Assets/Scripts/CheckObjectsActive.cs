/*
 * Polls each frame whether every object in toCheck is active, or with allInactiveInstead every one
 * inactive, and then invokes all toTrigger events. Only each object's own activeSelf flag counts,
 * not its parents'. With oneTimeOnly the component disables itself after the first firing;
 * otherwise the events fire every frame while the condition holds. An empty toCheck satisfies
 * either mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class CheckObjectsActive : MonoBehaviour
{
    public bool oneTimeOnly;
    public bool allInactiveInstead;
    public List<GameObject> toCheck;
    public List<UltEvent> toTrigger;

    private void Update()
    {
        if (!allInactiveInstead)
        {
            bool oneInactive = false;
            for (int i = 0; i < toCheck.Count; i++)
            {
                if (!toCheck[i].activeSelf)
                {
                    oneInactive = true;
                    break;
                }
            }
            if (!oneInactive)
            {
                for (int i = 0; i < toTrigger.Count; i++)
                {
                    toTrigger[i].Invoke();
                }
                if (oneTimeOnly)
                {
                    enabled = false;
                }
            }
        }
        else
        {
            bool oneActive = false;
            for (int i = 0; i < toCheck.Count; i++)
            {
                if (toCheck[i].activeSelf)
                {
                    oneActive = true;
                    break;
                }
            }
            if (!oneActive)
            {
                for (int i = 0; i < toTrigger.Count; i++)
                {
                    toTrigger[i].Invoke();
                }
                if (oneTimeOnly)
                {
                    enabled = false;
                }
            }
        }
    }
}
