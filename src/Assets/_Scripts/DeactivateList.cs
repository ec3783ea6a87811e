using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deaktiviert eine Liste von Spielobjekten nach einander.
/// </summary>
public sealed class DeactivateList : MonoBehaviour
{
    public List<GameObject> objects = new();
    private int id;
    
    /// <summary>
    /// Deaktiviert das nächste Spielobjekt
    /// </summary>
    public void Invoke()
    {
        // Deactivate next object
        if (id < objects.Count)
        {
            // id only moves forward. Once past the end, calls do nothing and no object is
            // reactivated here.
            objects[id].SetActive(false);
            ++id;
        }
    }
}
