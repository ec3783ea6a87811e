/*
 * Calls the base Cycler's Cycle every cycleTime seconds, starting one period after Start, for as
 * long as the component runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class PeriodicCycler : Cycler
{
    [SerializeField]
    private float cycleTime;

    IEnumerator Start()
    {
        var cycleWaiter = new WaitForSeconds(cycleTime);
        
        while(true)
        {
            yield return cycleWaiter;
            Cycle();
        }
    }
}
