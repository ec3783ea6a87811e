/*
 * Base class that fills in content on Start by calling the subclass's ReloadText.
 */
using UnityEngine;

public abstract class Translatable : MonoBehaviour {
    protected void Start() {
        ReloadText();
    }

    public abstract void ReloadText();
}
