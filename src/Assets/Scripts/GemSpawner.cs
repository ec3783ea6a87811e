/*
 * Instantiates the gem prefab at each spawn point in array order; SpawnGems runs only when started
 * as a coroutine.
 */
using System.Collections;
using UnityEngine;

public sealed class GemSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject gem;

    [SerializeField]
    private Transform[] spawnPoints;

    [SerializeField]
    private float spawnDelay = 0.2f;

    //spawns a gem at each spawn point, one after another
    public IEnumerator SpawnGems()
    {
        var waiter = new WaitForSeconds(spawnDelay);

        foreach (Transform point in spawnPoints)
        {
            Instantiate(gem, point.position, point.rotation);
            // Also waits after the last gem, ending spawnDelay later.
            yield return waiter;
        }
    }
}
