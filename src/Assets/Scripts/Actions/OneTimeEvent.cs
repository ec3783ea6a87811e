/*
 * Fires one shared event the first time Scan is called and the first time talk is called, with a
 * separate flag for each. ResetOneTimeEvent clears only the scan flag, so talk stays used.
 */
using UltEvents;
using UnityEngine;

public sealed class OneTimeEvent : MonoBehaviour
{
    private bool firstScan = false;
    private bool firstTalk = false;

    [SerializeField]
    private UltEvent oneTimeEvent;
    public void Scan()
    {
        if (!firstScan)
        {
            oneTimeEvent.Invoke();
        }
        firstScan = true;
    }
    public void talk()
    {
        if (!firstTalk)
        {
            oneTimeEvent.Invoke();
        }
        firstTalk = true;
    }
    public void ResetOneTimeEvent()
    {
        firstScan = false;
    }
}
