/*
 * Multiplies the scale once by a random factor between 1 and scaleFactor, then removes this
 * component.
 */
using UnityEngine;

public sealed class RandomScaler : MonoBehaviour
{
    [SerializeField]
    private float scaleFactor = 0;

    [SerializeField]
    private float preferredSize = 0;

    void Start()
    {
        // A higher preferredSize pushes the factor toward scaleFactor. With 1, the draw becomes
        // its square root; with 0, it stays uniform.
        transform.localScale *= Mathf.Lerp(1, scaleFactor, Mathf.Pow(Random.Range(0.0f, 1.0f), Mathf.Pow(0.5f, preferredSize)));
        Destroy(this);
    }
}
