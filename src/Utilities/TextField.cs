/*
 * Holds selection and background Image references for other code to use; it has no behavior of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class TextField : MonoBehaviour {
    public Image selection, background;
}
