/*
 * Shows this game object only while the linked EssenceObject holds one of the listed essences,
 * rechecking on each apply event.
 */
using System.Linq;
using UnityEngine;

public sealed class EssenceActiveLink : MonoBehaviour
{
    [SerializeField] private EssenceObject essenceObject = null;
    [SerializeField] private Essence[] essences = null;

    private bool essenceActive;

    private void Awake()
    {
        if (!essenceObject)
            essenceObject = GetComponentInParent<EssenceObject>();
        essenceObject.applyEvent += MatchEssence;
    }

    private void Start()
    {
        // Starts as true so the first check deactivates the object when the current essence is not
        // listed; otherwise the early return would skip it.
        essenceActive = true;
        MatchEssence();
    }

    private void MatchEssence()
    {
        bool active = System.Linq.Enumerable.Contains(essences, essenceObject.currentEssence);

        if (essenceActive == active)
            return;

        essenceActive = active;
        gameObject.SetActive(active);
    }
}
