/*
 * Lets the main player carry an etoi: Take hides the etoi, attaches a separate event object to the
 * player, activates that object's ManualEvent and switches the player's visuals to the fall
 * animation. TakeOff undoes this. It drops the etoi one unit in front of the player, restores the
 * idle animation, writes back the saved home position and puts the etoi into its home state.
 * InteractionReset then parks the event object under the etoi again. All of this state sits in
 * static fields, so only one carry exists at a time, and TakeOff needs a Take before it.
 */
using UnityEngine;

public sealed class EtoiInteraction : MonoBehaviour
{
    public static GameObject obj;
    public static GameObject prefab;
    public static bool interact = false;
    public static Vector3 position;

    [SerializeField]
    private Material material;

    public void Take(GameObject gameObject, GameObject eventObj)
    {
        // A second Take is ignored until TakeOff clears interact.
        if (interact)
        {
            return;
        }
        
        interact = true;

        prefab = eventObj;
        prefab.SetActive(true);
        prefab.transform.parent = PlayerInfo.GetMainPlayer().transform;
        prefab.transform.localPosition = Vector3.zero;
        prefab.GetComponent<ManualEvent>().Activate();

        // interaction animation
        GameObject player = PlayerInfo.GetMainPlayer().gameObject;
        // Only children named exactly "Visuals" get the animation; the idle loop in TakeOff uses
        // the same rule.
        for (int i = 0; i < player.transform.childCount; i++)
        {
            Transform child = player.transform.GetChild(i);
            
            if (child.name != "Visuals")
            {
                continue;
            }

            child.GetComponent<FlipSprites>().Animate(child.GetComponent<FlipSpritePlayerVisuals>().animationInfo.fallAnimationSet, true);
        }

        obj = gameObject;
        // The home position at pickup time is kept here and written back in TakeOff before the
        // etoi re-enters its home state.
        position = obj.GetComponent<EtoiStateManager>().homePosition;

        obj.SetActive(false);
    }

    /// <summary>
    /// Uses obj and prefab as Take left them.
    /// </summary>
    public static void TakeOff()
    {
        interact = false;
        Transform player = PlayerInfo.GetMainPlayer().transform;

        obj.transform.SetParent(null);
        obj.transform.position = player.position + player.forward;
        obj.SetActive(true);

        // interaction animation
        GameObject Gplayer = PlayerInfo.GetMainPlayer().gameObject;
        for (int i = 0; i < Gplayer.transform.childCount; i++)
        {
            Transform child = Gplayer.transform.GetChild(i);

            if (child.name != "Visuals")
            {
                continue;
            }

            child.GetComponent<FlipSprites>().Animate(child.GetComponent<FlipSpritePlayerVisuals>().animationInfo.idleAnimationSet, true);
        }

        EtoiStateManager manager = obj.GetComponent<EtoiStateManager>();
        manager.homePosition = position;
        manager.SwitchState(manager.homeState);

        // Runs last because it nulls obj, which the lines above still read.
        InteractionReset();
    }

    public static void InteractionReset()
    {
        // The event object is parented under the etoi and disabled, so it waits there until the
        // next Take moves it to the player.
        prefab.transform.SetParent(obj.transform);
        prefab.transform.localPosition = Vector3.zero;
        prefab.SetActive(false);
        obj = null;
        prefab = null;
    }
}
