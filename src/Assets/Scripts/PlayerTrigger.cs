/*
 * Passes the player's trigger overlaps on to the objects and regions it touches, calling their
 * enter and exit handlers. Manual actions that play on their own fire as soon as they are entered
 * or left. The others are kept in a shared static list, and each physics step the nearest one that
 * can activate is activated while PlayerInfo.canTalk is true. A camera region is picked up in
 * OnTriggerStay and dropped only when that same region is exited.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class PlayerTrigger : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances and emptied on every Awake; it holds only the
    /// manual actions currently overlapped that do not play on their own.
    /// </summary>
    public static List<ManualAction> actions = new List<ManualAction>();
    /// <summary>
    /// Kept so that FixedUpdate calls Deactivate and Activate only when the nearest action changes.
    /// </summary>
    private ManualAction currentAction;

    private Transform _myTransform;
    /// <summary>
    /// Its data is pushed to the main player's regionCameraSettings while it is set, and it is
    /// reset to null on exit.
    /// </summary>
    private CameraRegion currentCameraRegion;

    private void Awake()
    {
        _myTransform = transform;
        actions.Clear();
    }

    private void Start()
    {
        Utilities.SetLayer(gameObject, "PlayerTrigger", true);
    }

    void OnTriggerEnter(Collider col)
    {
        // Actions are looked up on the collider itself, while every other lookup below also
        // searches its parents.
        foreach (var action in col.GetComponents<ManualAction>())
        {
            if (action.autoPlay)
            {
                if (action.canActivate)
                    action.CallTrigger();
            }
            else
            {
                actions.Add(action);
            }
        }
        var music = col.GetComponentInParent<TriggerMusicRegion>();
        if (music)
            music.Enter();

        var sceneTrigger = col.GetComponentInParent<TriggerSceneLoaded>();
        if (sceneTrigger)
            sceneTrigger.Enter();
        var point = col.GetComponentInParent<CheckPoint>();
        if (point)
            point.SetSavepoint();

        var evnt = col.GetComponentInParent<PlayerTriggerEvents>();
        if (evnt)
            evnt.Enter();

        var region = col.GetComponentInParent<CoinRegion>();
        if (region)
            Inventory.SetCoinsShown(true);
    }

    private void OnTriggerExit(Collider col)
    {
        foreach (var action in col.GetComponents<ManualAction>())
        {
            if (action.autoPlay)
            {
                if (action.canActivate)
                    action.Leave();
            }
            else
            {
                actions.Remove(action);
            }
        }
        var music = col.GetComponentInParent<TriggerMusicRegion>();
        if (music)
            music.Exit();

        var sceneTrigger = col.GetComponentInParent<TriggerSceneLoaded>();
        if (sceneTrigger)
            sceneTrigger.Exit();

        var evnt = col.GetComponentInParent<PlayerTriggerEvents>();
        if (evnt)
            evnt.Exit();

        var region = col.GetComponentInParent<CoinRegion>();
        if (region)
            Inventory.SetCoinsShown(false);

        // Leaving some other collider keeps the current region and its camera settings.
        if (currentCameraRegion)
        {
            if (currentCameraRegion == col.GetComponentInParent<CameraRegion>())
            {
                PlayerInfo.GetMainPlayer().regionCameraSettings = null;
                currentCameraRegion = null;
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
        // Only the first region found while none is held is used; an overlapping region is not
        // picked up until the held one is exited.
        if (!currentCameraRegion)
        {
            currentCameraRegion = col.GetComponentInParent<CameraRegion>();
            if (currentCameraRegion)
            {
                PlayerInfo.GetMainPlayer().regionCameraSettings = currentCameraRegion.data;
            }
        }
    }

    void FixedUpdate()
    {
        // Strict less-than keeps the earlier list entry on a tie; with actions at distances 3 and
        // 2, the one at 2 is chosen.
        var minRadius = float.PositiveInfinity;
        ManualAction newObject = null;

        // When talking is off, newObject stays null, so the current action is deactivated below.
        if (PlayerInfo.canTalk)
            foreach (var c in actions)
            {
                if (!c.canActivate)
                    continue;
                var res = Vector3.Distance(_myTransform.position, c.transform.position);
                if (res >= minRadius)
                    continue;
                minRadius = res;
                newObject = c;
            }

        if (newObject == currentAction)
            return;
        if (currentAction)
            currentAction.Deactivate();

        currentAction = newObject;
        if (currentAction)
            currentAction.Activate();
    }
}
