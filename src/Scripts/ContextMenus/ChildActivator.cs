/*
 * Activates the first count children in hierarchy order and deactivates the rest; with four
 * children and count 2, only children 0 and 1 stay on.
 */
using UnityEngine;

public sealed class ChildActivator : MonoBehaviour
{
    public void ActivateChildren(uint count)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i < count);
        }
    }
}
