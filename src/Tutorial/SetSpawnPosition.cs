/*
 * Moves this object to spawnPosition once, when it wakes.
 */
using UnityEngine;

public sealed class SetSpawnPosition : MonoBehaviour
{
    [SerializeField] private Transform spawnPosition;

    private void Awake()
    {
        transform.position = spawnPosition.position;
    }
}
