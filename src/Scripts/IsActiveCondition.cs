/*
 * Invokes active or notActive depending on whether obj is active in the hierarchy.
 */
using UltEvents;
using UnityEngine;

public class IsActiveCondition : MonoBehaviour {
    [SerializeField] private GameObject obj;
    [SerializeField] private UltEvent active, notActive;

    public void IsActive() {
        (obj.activeInHierarchy ? active : notActive).Invoke();
    }
}
