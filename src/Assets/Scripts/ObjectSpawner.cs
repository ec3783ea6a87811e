/*
 * Spawns copies of a prefab at this object's position and rotation at a fixed interval, holds back
 * while the live count equals a maximum, and, when a total is set, fires killedAll once every
 * spawned copy is gone. The coroutine started in OnEnable drives the timing. Spawn counts each
 * copy and adds it to a list, and the coroutine prunes destroyed entries from that list to lower
 * the live count. Reset rewinds the spawn total so that enabling the object again starts a new
 * round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class ObjectSpawner : MonoBehaviour
{
    [SerializeField]
    private uint contained = 0;
    
    [SerializeField]
    private uint maximum = 0;
    
    [SerializeField]
    private float initOffsetTime = 0;

    [SerializeField]
    private float waitTime = 0;
    
    [SerializeField]
    private string objname;

    [SerializeField]
    private UltEvent killedAll = null;
    
    [Serializable]
    public sealed class SpawnEvent : UltEvent<GameObject> { }

    [SerializeField]
    private SpawnEvent onSpawn = null;
    
    public GameObject spawnable;

    public bool destroyAfterFinished = true;

    uint currentCount = 0;

    uint spawnedCount = 0;

    List<GameObject> spawned = new List<GameObject>();

    void OnEnable()
    {
        StartCoroutine(SpawnObjects());
    }

    IEnumerator SpawnObjects()
    {
        var waiter = new WaitForSeconds(waitTime);

        yield return new WaitForSeconds(initOffsetTime);

        while(true)
        {
            // A contained of zero means spawning never runs out. With contained 3 and maximum 2,
            // the code spawns two, holds until one is destroyed, and spawns the third. It then
            // idles until none are left and fires killedAll.
            if(spawnedCount < contained || contained == 0)
            {
                Spawn();
            }
            else if(currentCount == 0)
            {
                killedAll.Invoke();

                if(destroyAfterFinished)
                {
                    Destroy(this);
                }

                break;
            }

            yield return waiter;

            // Runs at least once per spawn to prune destroyed copies. While the live count equals
            // maximum, it keeps checking every frame.
            do
            {
                for(int i = spawned.Count - 1; i >= 0; --i)
                {
                    if(!spawned[i])
                    {
                        spawned.RemoveAt(i);
                        --currentCount;
                    }
                }

                yield return null;
            }
            while(currentCount == maximum);
        }
    }

    public void Spawn()
    {
        var spawn = Instantiate(spawnable, transform.position, transform.rotation);

        ++currentCount;
        ++spawnedCount;

        if(objname != "")
        {
            spawn.name = objname;
        }

        onSpawn.Invoke(spawn);
        spawned.Add(spawn);
    }

    public void Reset(bool activate)
    {
        // The live count is resynced from the list so that later pruning stays consistent, and
        // zeroing spawnedCount lets contained apply afresh.
        currentCount = (uint)spawned.Count;
        spawnedCount = 0;

        if(activate)
        {
            gameObject.SetActive(true);
        }
    }

    public void ClearEnemies()
    {
        foreach(var enemy in spawned) { Destroy(enemy); }
    }
}
