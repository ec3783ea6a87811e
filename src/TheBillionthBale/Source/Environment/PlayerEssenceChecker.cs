/*
 * Invokes the action of the first entry whose essence matches the EssenceObject under the main
 * player. When there is no EssenceObject or no entry matches, it invokes onEssenceInactive
 * instead. At most one action fires per call.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class PlayerEssenceChecker : MonoBehaviour
{
    [Serializable]
    private struct EssenceAction
    {
        public Essence essence;
        public UltEvent action;
    }

    [SerializeField] private EssenceAction[] onEssenceActive;
    [SerializeField] private UltEvent onEssenceInactive;

    public void Invoke()
    {
        EssenceObject essenceObject = PlayerInfo.GetMainPlayer().GetComponentInChildren<EssenceObject>();
        if (essenceObject)
        {
            foreach (EssenceAction item in onEssenceActive)
            {
                if (item.essence != essenceObject.currentEssence)
                    continue;
                
                item.action.Invoke();
                return;
            }
        }

        onEssenceInactive.Invoke();
    }
}
