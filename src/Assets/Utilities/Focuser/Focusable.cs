/*
 * Wraps a Focuser built in Awake from this object's renderer, so Focus and Unfocus need Awake to
 * have run first.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public sealed class Focusable : MonoBehaviour
{
    private Focuser focusGroup;
    private Renderer renderer;

    private void Awake()
        => focusGroup = new Focuser(renderer = GetComponent<Renderer>());

    public void Focus()
        => focusGroup.Focus();

    public void Unfocus()
        => focusGroup.Unfocus();
}
