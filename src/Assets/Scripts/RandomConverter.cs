/*
 * Replaces this object at start with one randomly chosen prefab, keeping its position, rotation
 * and parent.
 */
using UnityEngine;

public sealed class RandomConverter : MonoBehaviour
{
    [SerializeField]
    private GameObject[] objects = null;

    void Start()
    {
        // The integer Range excludes its maximum, so any index from 0 to Length-1 can be picked.
        Instantiate(objects[Random.Range(0, objects.Length)], transform.position, transform.rotation, transform.parent);
        Destroy(gameObject);
    }
}
