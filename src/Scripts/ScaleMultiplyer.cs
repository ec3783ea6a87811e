/*
 * Multiplies the local scale by a uniform factor or, per axis, by a vector.
 */
using UnityEngine;

public sealed class ScaleMultiplyer : MonoBehaviour
{
    public void MultiplyScale(float scale) => transform.localScale *= scale;
    public void MultiplyScale(Vector3 scale) => transform.localScale = Vector3.Scale(transform.localScale, scale);
}
