/*
 * Invoke fires allActive only when every listed activation is present in the savegame; at the
 * first missing one it fires notActive instead and stops. An empty list counts as all active.
 */
using UltEvents;
using UnityEngine;

public class ContextConditions : MonoBehaviour
{
    //Contexts are loaded from Start and Awake functions of other objects

    [System.Serializable]
    private class Item
    {
        [SerializeField] public ActivationIndex context;
    }

    [SerializeField] private UltEvent allActive;
    [SerializeField] private UltEvent notActive;
    [SerializeField] private System.Collections.Generic.List<Item> contexts = new System.Collections.Generic.List<Item>();

    public void Invoke()
    {
        foreach (Item item in contexts)
        {
            if (!Savegame.self.activated.Contains(item.context))
            {
                notActive.Invoke();
                return;
            }
        }
        allActive.Invoke();
    }
}
