/*
 * Multiplies the existing local scale once at Start by one random factor between minSize and
 * maxSize.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class SizeRandomizer : MonoBehaviour {
    [SerializeField] float minSize;
    [SerializeField] float maxSize = 1;

    void Start() => transform.localScale *= Random.Range(minSize, maxSize);
}
