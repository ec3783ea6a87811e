/*
 * Fires the spawn event only once every listed grain reports grainGrown; with an empty list it
 * fires at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UltEvents;

public sealed class BreadSpawn : MonoBehaviour
{

    [SerializeField]
    private UltEvent spawn;
    [SerializeField]
    private List<GameObject> grains;

    public void CheckGrowStatus()
    {
        foreach (GameObject g in grains)
        {
            if (!g.GetComponent<Getreide>().grainGrown)
            {
                return;
            }
        }
        spawn.Invoke();
    }
}
