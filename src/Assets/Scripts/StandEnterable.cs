/*
 * An Enterable that a player enters by standing on it. Entering swaps the player's leave action
 * and move-changed callbacks for this object's own, and leaving restores the saved ones. While it
 * is entered, move start and end still reach the original callbacks and, when this object controls
 * the visuals, switch them between walking and idle. ExitStand and the static Exit can place the
 * player and this object at given transforms on leaving. Leave fires the leave event and applies
 * leftAction through a zero-delay call.
 */
using UnityEngine;
using UnityEngine.Events;
using UltEvents;

public sealed class StandEnterable : Enterable, StandAction
{
    [SerializeField]
    private float visualSpeed = 0;

    [SerializeField]
    private UltEvent enterEvent = null;

    [SerializeField]
    private UltEvent leaveEvent = null;

    [SerializeField]
    private Player.Action leaveAction = 0;

    [SerializeField]
    private Player.Action leftAction = 0;

    /// <summary>
    /// Set in Awake from the base player's body. When it is true, the body is made non-kinematic
    /// while entered and kinematic again on restore.
    /// </summary>
    bool useKinematic = false;
    /// <summary>
    /// The exit point lies radius above this object along the player's visual up; a radius of 1
    /// puts it one unit above.
    /// </summary>
    protected override sealed Vector3 exitPosition
    {
        get
        {
            return transform.position + player.visualUp * radius;
        }
    }

    Vector3 localPosition = Vector3.zero;

    /// <summary>
    /// These hold the callbacks replaced on entry so that RestoreOriginalState can put them back.
    /// Each entry overwrites them.
    /// </summary>
    Player.ActionCall lastAction;

    Player.ActionCall originalMoveChangedAction;

    void Awake()
    {
        base.Awake();
        useKinematic = player.body.isKinematic;
    }

    public void OnStandEnter(BaseMovingPlayer enteringPlayer)
    {
        // The guard against entering twice keeps a second entry from saving this object's own
        // callbacks as the originals.
        if(entered || !enteringPlayer.canEnter) { return; }

        if(useKinematic)
        {
            player.body.isKinematic = false;
        }

        lastAction = player.SwitchAction(leaveAction, new Utilities.Call(Leave), null);

        originalMoveChangedAction = player.SwitchMoveChangedAction(new Utilities.Call(OnMoveStart), new Utilities.Call(OnMoveEnd));

        Enter((Player)enteringPlayer, true);

        enterEvent.Invoke();
    }

    public void OnStandExit(BaseMovingPlayer player) { }

    public void ExitStand(Transform exitPosition = null, Transform standPosition = null)
    {
        // When Exit gives back no player, nothing is restored or moved.
        var player = Exit();

        if(!player) { return; }

        RestoreOriginalState();

        if(exitPosition)
        {
            player.transform.SetPositionAndRotation(exitPosition.position, exitPosition.rotation);
        }

        if(standPosition)
        {
            transform.SetPositionAndRotation(standPosition.position, standPosition.rotation);
        }
    }

    public void Leave()
    {
        var exited = Exit();

        if(!exited)
        {
            return;
        }
   
        leaveEvent.Invoke();

        // leftAction goes to the player that just exited, through InvokeDelayed with zero delay
        // rather than being applied inline.
        Utilities.InvokeDelayed(this, () => { exited.ApplyAction(leftAction, true); }, 0f);

        RestoreOriginalState();
    }

    /// <summary>
    /// Undoes OnStandEnter: it restores kinematic and reinstalls the saved leave and move-changed
    /// callbacks.
    /// </summary>
    void RestoreOriginalState()
    {
        if(useKinematic)
        {
            player.body.isKinematic = true;
        }

        player.SwitchAction(leaveAction, lastAction.onStart, lastAction.onEnd);

        player.SwitchMoveChangedAction(originalMoveChangedAction.onStart, originalMoveChangedAction.onEnd);
    }

    /// <summary>
    /// Forwards to the saved callback first so that the player's normal move handling still runs,
    /// then switches to walking only when visuals exist and this object controls them.
    /// </summary>
    void OnMoveStart()
    {
        if(originalMoveChangedAction.onStart != null)
        {
            originalMoveChangedAction.onStart.Invoke();
        }

        if(!visuals)
        {
            return;
        }

        if(!controlVisuals)
        {
            return;
        }

        visuals.OnStopIdle();

        visuals.OnWalk();
    }

    void OnMoveEnd()
    {
        if(originalMoveChangedAction.onEnd != null)
        {
            originalMoveChangedAction.onEnd.Invoke();
        }

        if(!visuals)
        {
            return;
        }

        if(!controlVisuals)
        {
            return;
        }

        visuals.OnStartIdle(null);
    }

    /// <summary>
    /// When control of the visuals returns, this picks walking or idle from the current move input,
    /// matching what the move callbacks would have set.
    /// </summary>
    protected override sealed void OnRegainVisualsControl()
    {
        if(!visuals)
        {
            return;
        }

        if(player.moveInput)
        {
            visuals.OnWalk();
        }
        else
        {
            visuals.OnStartIdle(null);
        }
    }

    /// <summary>
    /// Static entry point for events and scripts. It exits the StandEnterable on the main player
    /// itself and does nothing when either is missing.
    /// </summary>
    public static void Exit(Transform playerPosition, Transform vehiclePosition)
    {
        var player = PlayerInfo.GetMainPlayer();

        if(!player)
        {
            return;
        }

        var enterable = player.GetComponent<StandEnterable>();

        if(!enterable)
        {
            return;
        }

        enterable.ExitStand(playerPosition, vehiclePosition);
    }
}
