/*
 * Once the GearManager reports at least two leading solved sets, shakes blockRad while it still
 * exists; after it is gone, marks the third gear set solved.
 */
using UnityEngine;
using Random = System.Random;

public sealed class WasserRadCheck : MonoBehaviour
{
    [SerializeField] private GearManager manager;
    [SerializeField] private GameObject blockRad;

    private bool solved => manager.gearSets[2].solved;

    private void Update()
    {
        if (manager.solvedCount < 2)
        {
            return;
        }
        
        if (blockRad)
        {
            blockRad.GetComponent<ObjectShaker>().enabled = true;
            return;
        }
        
        if (!solved)
        {
            manager.SetSolved(2, true);
        }
    }
}
