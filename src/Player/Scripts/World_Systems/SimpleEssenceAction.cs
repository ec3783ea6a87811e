/*
 * Tracks whether one EssenceObject holds a target essence, raising startEvent and stopEvent on
 * changes and wrongEvent on each checked apply with another essence. onlyManual picks which event
 * triggers the check, manualApplyEvent or applyEvent; the other one only updates the stored state
 * without events. Apply asks the object to change to the target essence.
 */
using UnityEngine;
using UltEvents;

public sealed class SimpleEssenceAction : MonoBehaviour
{
    [SerializeField]
    EssenceObject essenceObject;
    [SerializeField]
    Essence essence;
    [SerializeField]
    bool onlyManual = false;
    public UltEvent startEvent, wrongEvent, stopEvent;

    bool essenceActive = false;
    
    void Awake()
    {
        if(!essenceObject)
            essenceObject = GetComponent<EssenceObject>();
    }
	/// <summary>
	/// Returning by ref lets += and -= write the result back into the EssenceObject's own field.
	/// </summary>
	ref UltEvent applyEvent
	{
		get
		{
			if(!onlyManual)
				return ref essenceObject.applyEvent;
			return ref essenceObject.manualApplyEvent;
		}
	}
	ref UltEvent otherApplyEvent
	{
		get
		{
			if(!onlyManual)
				return ref essenceObject.manualApplyEvent;
			return ref essenceObject.applyEvent;
		}
	}
	void OnEnable()
	{
		applyEvent += MatchEssence;
		otherApplyEvent += RefreshEssence;
	}
	void OnDisable()
	{
		applyEvent -= MatchEssence;
		otherApplyEvent -= RefreshEssence;
	}
	void RefreshEssence()
	{
		// Updates the state without raising any event.
		essenceActive = essenceObject.currentEssence == essence;
	}
	void MatchEssence()
    {
        var newEssence = essenceObject.currentEssence == essence;
        if(!newEssence)
            wrongEvent.Invoke();
        if(essenceActive == newEssence)
            return;
        essenceActive = newEssence;
        if(newEssence)
            startEvent.Invoke();
        else
            stopEvent.Invoke();
    }
    public void Apply(bool blink)
    {
        essenceObject.TryChangeEssence(essence, blink);
    }
}
