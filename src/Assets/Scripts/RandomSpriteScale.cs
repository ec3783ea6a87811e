/*
 * Adds a random offset to the local scale once at start. The offset is either the same on all
 * three axes or independent per axis, and each draw lies between minus and plus its range.
 */
using UnityEngine;

public sealed class RandomSpriteScale : MonoBehaviour
{
    [SerializeField]
    private bool scaleAllSame = false;

    [SerializeField]
    private float rangeAll = 0;

    [SerializeField]
    private float rangeX = 0;

    [SerializeField]
    private float rangeY = 0;

    [SerializeField]
    private float rangeZ = 0;

    void Start()
    {
        float scaleRandomX;
        float scaleRandomY;
        float scaleRandomZ;

        if(scaleAllSame)
        {
            scaleRandomX = Random.Range(-rangeAll, rangeAll);
            // The offset is added, not multiplied. With scale 2 and rangeAll 0.5, every axis ends
            // up between 1.5 and 2.5.
            transform.localScale += new Vector3(scaleRandomX, scaleRandomX, scaleRandomX);
        }
        else
        {
            scaleRandomX = Random.Range(-rangeX, rangeX);
            scaleRandomY = Random.Range(-rangeY, rangeY);
            scaleRandomZ = Random.Range(-rangeZ, rangeZ);
            transform.localScale += new Vector3(scaleRandomX, scaleRandomY, scaleRandomZ);
        }
    }
}
