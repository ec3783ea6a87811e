/*
 * After an initial delay, spawns a given number of copies of a prefab at this position, one every
 * spawnDelay seconds, then fires onFinish. Each Spawn call runs its own coroutine, so overlapping
 * calls spawn in parallel.
 */
using System.Collections.Generic;
using UnityEngine;
using UltEvents;
using System.Collections;

public sealed class SimpleObjectSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject spawned = null;

    [SerializeField]
    private UltEvent onFinish;

    IEnumerator Spawning(float initialDelay, float spawnDelay, int objectCount)
    {
        yield return new WaitForSeconds(initialDelay);

        var waiter = new WaitForSeconds(spawnDelay);

        // The wait also follows the last copy, so onFinish comes one spawnDelay after it. A count
        // of zero or less fires onFinish after only the initial delay.
        for(uint i = 0; i < objectCount; ++i)
        {
            Instantiate(spawned, transform.position, Quaternion.identity);
            yield return waiter;
        }

        onFinish.Invoke();
    }

    public void Spawn(float initialDelay, float spawnDelay, int objectCount)
    {
        StartCoroutine(Spawning(initialDelay, spawnDelay, objectCount));
    }

    public void Spawn(float initialDelay, float spawnDelay, uint objectCount)
    {
        Spawn(initialDelay, spawnDelay, (int)objectCount);
    }
}
