/*
 * Restores the local scale captured in Awake each time the object is enabled.
 */
using UnityEngine;

public sealed class ScaleResetter : MonoBehaviour
{
    private Vector3 defaultScale;
    private void Awake() => defaultScale = transform.localScale;
    private void OnEnable() => transform.localScale = defaultScale;
}
