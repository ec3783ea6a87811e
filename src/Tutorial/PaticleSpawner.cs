/*
 * For duration seconds, spawns one copy of spawnObject per frame as a child of this object while
 * it has fewer than maxSpawnAmount children.
 */
using UnityEngine;

public sealed class PatricleSpawner : MonoBehaviour
{
    [SerializeField] private GameObject spawnObject;
    [SerializeField] private int maxSpawnAmount;
    [SerializeField] private float duration;

    private void Update()
    {
        if (duration > 0)
        {
            if (transform.childCount < maxSpawnAmount)
            {
                Instantiate(spawnObject, transform);
            }
            duration -= Time.deltaTime;
        }
    }
}
