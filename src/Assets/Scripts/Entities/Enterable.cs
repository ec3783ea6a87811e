/*
 * Lets another Player enter this object's Player and later leave it, with control handed over
 * through Player.Switch in both directions. Enter records the entering player and deactivates its
 * object; the two-argument overload can also clone that player's visuals under a separate holder
 * object, which a coroutine keeps placed above this player on each fixed update. Exit undoes this:
 * it destroys the clone, switches control back and puts the stored player at exitPosition.
 * OnEnable and OnDisable show or hide the clone and restart or stop its coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Player))]
public class Enterable : MonoBehaviour
{
    public PlayerVisuals visuals;
    public float radius = 1.0f;
    public bool useForward;
    protected Player player;
    public Player entered { get; private set; }
    public Transform holder;
    protected bool controlVisuals = true;
    private Coroutine updatingVisuals;
    protected virtual Vector3 exitPosition => transform.position;
    /// <summary>
    /// Clears the flag without calling a hook; the hook only runs from RegainVisualsControl.
    /// </summary>
    public void ReleaseVisualsControl()
    {
        controlVisuals = false;
    }

    public void RegainVisualsControl()
    {
        // The hook only fires on a change from released to controlled, so repeated calls have no
        // effect.
        if (controlVisuals)
            return;
        controlVisuals = true;
        OnRegainVisualsControl();
    }
    protected virtual void OnRegainVisualsControl(){}

    protected void Awake()
    {
        player = GetComponent<Player>();
        // The holder is a new object moved to the scene named "Global", so it is not a child of
        // this object and its transform is set only by the coroutine.
        holder = new GameObject().transform;
        SceneManager.MoveGameObjectToScene(holder.gameObject, SceneManager.GetSceneByName("Global"));
    }

    public void Enter(Player enteringPlayer)
    {
        enteringPlayer.Switch(player);
        entered = enteringPlayer;
        enteringPlayer.gameObject.SetActive(false);
    }

    public void Enter(Player enteringPlayer, bool useVisuals)
    {
        Enter(enteringPlayer);
        if (!useVisuals)
            return;
        if (!enteringPlayer.visuals)
            return;
        
        // The clone's scale comes from the holder, which takes the entering player's local scale.
        visuals = Instantiate(enteringPlayer.visuals, holder);
        holder.localScale = enteringPlayer.transform.localScale;
        updatingVisuals = StartCoroutine(UpdatingVisuals());
    }

    private IEnumerator UpdatingVisuals()
    {
        while (true)
        {
            // Places the holder radius units above the player's center along visualUp and faces it
            // along either the transform's forward or the movement direction, keeping visualUp as
            // up.
            holder.position = player.center.position + player.visualUp * radius;
            holder.LookAt(holder.position + (useForward ? player.transform.forward : player.absoluteMovement), player.visualUp);
            yield return Utilities.yieldFixedUpdate;
        }
    }
    
    protected void OnEnable()
    {
        if (!visuals)
            return;
        visuals.gameObject.SetActive(true);
        updatingVisuals = StartCoroutine(UpdatingVisuals());
    }

    protected void OnDisable()
    {
        if (!visuals)
            return;
        StopCoroutine(updatingVisuals);
        updatingVisuals = null;
        visuals.gameObject.SetActive(false);
    }

    public Player Exit()
    {
        // Returns null when nobody has entered or the player cannot leave, and in both cases
        // nothing changes.
        if (!entered)
            return null;
        if (!player.canLeave)
            return null;
        if (visuals)
        {
            Destroy(visuals.gameObject);
            if (updatingVisuals != null)
                StopCoroutine(updatingVisuals);
            visuals = null;
        }
        player.Switch(entered);
        entered.transform.position = exitPosition;
        entered.transform.up = player.up;
        // The player is kept in a local because entered is cleared before it is returned.
        var oldEntered = entered;
        player.device = null;
        entered = null;
        return oldEntered;
    }
}
