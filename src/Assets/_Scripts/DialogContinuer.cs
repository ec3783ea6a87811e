/*
 * Exposes DialogManager.ContinueDialog as an instance method on a component.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class DialogContinuer : MonoBehaviour
{
    public void ContinueDialog()
    {
        DialogManager.ContinueDialog();
    }
}
