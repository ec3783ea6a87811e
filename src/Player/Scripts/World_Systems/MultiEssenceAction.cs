/*
 * Watches a set of EssenceObjects and raises startEvent when their current essences match any
 * MultiEssenceList on this object, and stopEvent when that stops being true. Each applyEvent
 * schedules one check that waits for the next fixed update, so several applies in the same step
 * lead to a single check. Ordered mode compares essences position by position; unordered mode
 * pairs each id with a different object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltEvents;


public sealed class MultiEssenceAction : MonoBehaviour
{
    public EssenceObject[] essences;
    [SerializeField]
    bool ordered = true;
    [SerializeField]
    UltEvent startEvent, stopEvent;

    #region Attributes

    MultiEssenceList[] lists;
    bool essenceActive = false;
    bool matichingEssences = false;

    #endregion
    #region Methods
    
    void Awake()
    {
        lists = GetComponents<MultiEssenceList>();
    }
    void OnEnable()
    {
        // MatchEssences is added once per list of matching length, so two lists subscribe it twice
        // per object; the matichingEssences flag keeps that from starting two checks.
        foreach(var list in lists)
            if(list.ids.Length == essences.Length)
                foreach(var essence in essences)
                    essence.applyEvent += MatchEssences;
            else
                Debug.LogError("Length of ids and essences have to be the same");
    }
    void MatchEssences()
    {
        if(matichingEssences)
            return;
        StartCoroutine(MatchingEssences(ordered ? new Call(MatchEssencesOrdered) : new Call(MatchEssencesUnordered)));
    }
    IEnumerator MatchingEssences(Call call)
    {
        // Set before the first yield, so further calls made before the check runs return early.
        matichingEssences = true;
        yield return Utilities.yieldFixedUpdate;
        bool newEssence = call();
        matichingEssences = false;
        // Events fire only when the combined match state changes.
        if(essenceActive == newEssence)
            yield break;
        essenceActive = newEssence;
        if(newEssence)
            startEvent.Invoke();
        else
            stopEvent.Invoke();
    }
    bool MatchEssencesOrdered()
    {
        bool result = false;
        foreach(var list in lists)
        {
            var matching = true;
            for(int idx = 0; idx < list.ids.Length; idx++)
            {
                var id = list.ids[idx];
                var essence = essences[idx];
                // A list matches only when every id equals the essence of the object at the same
                // index.
                if(id != essence.currentEssence)
                {
                    matching = false;
                    break;
                }
            }
            if(matching)
                result = true;
        }
        return result;
    }
    //It checks if each id is contained in the list and if the number of times it is contained is greater or equal to the number of times that the id is in ids.
    bool MatchEssencesUnordered()
    {
        var result = false;
        foreach(var list in lists)
        {
            var ids = new bool[list.ids.Length];
            var ess = new bool[essences.Length];
            // Each object can be used for only one id, so repeated ids need as many objects: ids
            // A, A with objects holding A and B leave the second A unpaired and the list does not
            // match.
            for(int a = 0; a < list.ids.Length; a++)
               for(int b = 0; b < essences.Length; b++)
                    if(!ess[b] && list.ids[a] == essences[b].currentEssence)
                    {
                        ids[a] = ess[b] = true;
                        break;
                    }
            var matching = true;
            foreach(var id in ids)
                if(!id)
                {
                    matching = false;
                    break;
                }
            if(matching)
                result = true;
        }
        return result;
    }
    void OnDisable()
    {
        foreach(var list in lists)
            if(list.ids.Length == essences.Length)
                foreach(var essence in essences)
                    essence.applyEvent -= MatchEssences;
            else
                Debug.LogError("Length of ids and essences have to be the same");
    }
    /// <summary>
    /// Signature shared by the ordered and unordered matchers.
    /// </summary>
    delegate bool Call();

    #endregion
}
