/*
 * Rotates an arrow by a time value and returns a time derived from the essences of child
 * EssenceObjects placed around a clock face. Each child is one slot, and its essence's index in
 * timeEssences gives a fraction of the cycle. The result blends the previous and current slots by
 * how far time has moved into the current slot.
 */
using UnityEngine;

public sealed class EssenceTimeMapper : MonoBehaviour
{
    [SerializeField] private Essence[] timeEssences = null;
    [SerializeField] private Transform arrow = null;
    [SerializeField] private float timeOffset = 0f;

    private EssenceObject[] timeObjects;

    private void Awake()
    {
        timeObjects = GetComponentsInChildren<EssenceObject>();
    }

    public float MapTime(float time)
    {
        arrow.rotation = Quaternion.Euler(0, 0, time * 360);

        // For example, with four children and time 1.3: arrowTime is 1.2, index 1, prevIndex 0 and
        // delta 0.2.
        float arrowTime = time % 1 * timeObjects.Length;
        int index = (int)Mathf.Floor(arrowTime);
        int prevIndex = index == 0 ? timeObjects.Length - 1 : index - 1;
        float delta = arrowTime - Mathf.Floor(arrowTime);

        Essence prevEssence = timeObjects[prevIndex].currentEssence;
        Essence currEssence = timeObjects[index].currentEssence;

        // Essences missing from timeEssences count as 0.
        float prevValue = 0.0f;
        float currValue = 0.0f;

        for (int i = 0; i < timeEssences.Length; i++)
            if (prevEssence == timeEssences[i])
            {
                prevValue = (float)i / timeEssences.Length;
                break;
            }

        for (int i = 0; i < timeEssences.Length; i++)
            if (currEssence == timeEssences[i])
            {
                currValue = (float)i / timeEssences.Length;
                break;
            }

        // Wraps across the end of the cycle so the blend moves forward; for example, 0.75 to 0
        // becomes 0.75 to 1.
        if (currValue < prevValue)
            currValue++;

        return timeOffset + Mathf.Lerp(prevValue, currValue, delta);
    }
}
