/*
 * Marks the first gear set of a GearManager solved or unsolved and turns this object's
 * ObjectShaker off or on to match. Each call returns early if the set already has the wanted
 * state.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectShaker))]
public sealed class GearBehavior : MonoBehaviour
{
    [SerializeField] private GearManager manager;
    
    private ObjectShaker shaker;

    private bool solved => manager.gearSets[0].solved;

    private void Awake() => shaker = GetComponent<ObjectShaker>();

    public void Activate()
    {
        if (solved)
        {
            return;
        }
        manager.SetSolved(0, true);
        shaker.enabled = false;
    }

    public void Dectivate()
    {
        if (!solved)
        {
            return;
        }
        manager.SetSolved(0, false);
        shaker.enabled = true;
    }
}
