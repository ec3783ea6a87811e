/*
 * Gathers a MaterialFocuser for each of a renderer's materials whose shader name starts with
 * Riverside, and forwards focus and region focus calls to all of them.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Focuser 
{
    public List<MaterialFocuser> focusers { get; private set; }

    public Focuser(Renderer renderer)
    {
        focusers = new List<MaterialFocuser>();
        foreach (var mat in renderer.materials)
        {
            // Other materials are left untouched; if none match, every call does nothing.
            if (mat.shader.name.StartsWith("Riverside"))
                focusers.Add(new MaterialFocuser(mat));
        }
    }

    public void Focus() {
        foreach (var focuser in focusers)
            focuser.Focus();
    }

    public void FocusRegion() {
        foreach (var focuser in focusers)
            focuser.FocusRegion();
    }

    public void Unfocus() {
        foreach (var focuser in focusers)
            focuser.Unfocus();
    }

    public void UnfocusRegion() {
        foreach (var focuser in focusers)
            focuser.UnfocusRegion();
    }
}
