/*
 * Places this pipe in whichever TeleporterGroup matches its EssenceObject's current essence, so
 * pipes sharing an essence form a loop of destinations. OnEssenceChanged takes the pipe out of the
 * previous essence's group and adds it to the new one, and the group then rewires every member's
 * goal. Teleport only fires events: enter on this pipe, and leave on its goal, or on itself when
 * it has no goal.
 */
using UltEvents;
using UnityEngine;

public sealed class PipeTeleporter : MonoBehaviour
{
    public PipeTeleporter goal = null;

    [SerializeField]
    private UltEvent onEnter = null;

    [SerializeField]
    private UltEvent onLeave = null;

    [SerializeField]
    private EssenceObject essenceObject = null;

    private Essence previousEssence;

    [SerializeField]
    private TeleporterGroup[] groups;

    public void OnEssenceChanged()
    {
        var essence = essenceObject.currentEssence;

        Debug.Log("On Essence Changed PT");

        // Returning early on an unchanged essence keeps repeated calls from adding this pipe to
        // the same group twice.
        if(previousEssence == essence)
        {
            return;
        }

        if(previousEssence)
        {
            Debug.Log("Turn prev off");
            foreach(var group in groups)
            {
                // Only the first group with a matching essence is used.
                if(group.essence != previousEssence)
                {
                    continue;
                }

                group.RemoveTeleporter(this);
                break;
            }
        }
        
        // A null new essence leaves the pipe in no group.
        previousEssence = essence;

        if(previousEssence)
        {
            Debug.Log("Turn next on");
            foreach(var group in groups)
            {
                if(group)
                {
                    Debug.Log("Group exists");
                }

                Debug.Log("Group essence: " + group.name);

                if(group.essence)
                {
                    Debug.Log("Group essence exists");
                }

                Debug.Log("Group essence: " + group.essence.name);

                Debug.Log("P essence: " + previousEssence.name);

                if(group.essence != previousEssence)
                {
                    continue;
                }

                Debug.Log("Add teleporter");
                group.AddTeleporter(this);

                break;
            }
        }
    }

    public void Teleport()
    {
        // The leave event belongs to the goal pipe, with this pipe's own as the fallback.
        onEnter.Invoke();

        (goal ? goal.onLeave : onLeave).Invoke();
    }
}
