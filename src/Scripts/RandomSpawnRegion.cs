/*
 * While enabled, repeatedly instantiates the spawnable prefab at a random point in a box around
 * this object. It waits a random time between spawns.
 */
using System.Collections;
using UnityEngine;

public sealed class RandomSpawnRegion : MonoBehaviour
{
    [SerializeField] private GameObject spawnable;

    [SerializeField] private float minWaitTime = 0.5f;
    [SerializeField] private float maxWaitTime = 1f;

    [SerializeField] private Vector3 size = new Vector3(1f, 1f, 1f);

    private Coroutine spawning;

    private void OnEnable() => spawning = StartCoroutine(Spawning());
    private void OnDisable() => StopCoroutine(spawning);

    private IEnumerator Spawning()
    {
        while (true)
        {
            // size holds half-extents, scaled per axis by localScale. The offset follows world
            // axes, not the object's rotation.
            var position = new Vector3(
                Random.Range(-size.x, size.x) * transform.localScale.x,
                Random.Range(-size.y, size.y) * transform.localScale.y,
                Random.Range(-size.z, size.z) * transform.localScale.z
            );
            Instantiate(spawnable, transform.position + position, transform.rotation);
            // Float Random.Range includes both ends, so each wait lies between minWaitTime and
            // maxWaitTime.
            yield return new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
        }
    }
}
