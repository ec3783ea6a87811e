/*
 * Applies one random rotation at start. Each axis angle in degrees comes from its own min to max
 * range and is added to the current rotation through Rotate.
 */
using UnityEngine;

public sealed class RandomRotation : MonoBehaviour
{
    [SerializeField]
    private float minX = 0;

    [SerializeField]
    private float maxX = 0;

    [SerializeField]
    private float minY = 0;

    [SerializeField]
    private float maxY = 0;

    [SerializeField]
    private float minZ = 0;

    [SerializeField]
    private float maxZ = 0;

    void Start()
    {
        transform.Rotate(Random.Range(minX, maxX), Random.Range(minY, maxY), Random.Range(minZ, maxZ));
    }
}
