using UnityEngine;
using UltEvents;

/// <summary>
/// Verwaltet die verzögerte Aktivierung eines Kontexts.
/// </summary>
public sealed class DelayedContextActivator : MonoBehaviour
{
    [SerializeField]
    private ActivationIndex index;
    [SerializeField]
    private UltEvent activationEvent;

    /// <summary>
    /// Löst bei allen Kinder-Objekten des angegebenen GameObjekts das Aktivierungs-Event aus, deren Kontext bereits aktiviert ist.
    /// </summary>
    /// <param name="gameObject">Das GameObjekt, dessen Kinder-Objekte geprüft werden sollen.</param>
    public static void ActivateChildren(GameObject gameObject)
    {
        // The true flag includes inactive children. The object's own components are searched too.
        foreach (var child in gameObject.GetComponentsInChildren<DelayedContextActivator>(true))
            child.Activate();
    }

    private void Activate()
    {
        // Contexts that are not activated get no call.
        if (Savegame.self.activated.Contains(index))
        {
            activationEvent.Invoke();
        }
    }
}
