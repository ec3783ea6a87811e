/*
 * Swaps the material on this object's MeshRenderer between two serialized materials when SetLeft
 * or SetRight is called.
 */
using UnityEngine;

public sealed class DirectionChange : MonoBehaviour
{
    [SerializeField] private Material riverLeft, riverRigth;

    private MeshRenderer renderer;

    private void Awake() => renderer = GetComponent<MeshRenderer>();
    public void SetLeft() => renderer.material = riverLeft;
    public void SetRight() => renderer.material = riverRigth;
}
