/*
 * Runs a halfpipe training session on top of BaleChallengeController, with StartTraining and Leave
 * wrapped in fades. While enabled, jump, attack and throw start quick, medium and long tricks, and
 * each trick type used is flagged. On leaving without a win, that count selects the dialog entry.
 * Each physics step feeds horizontal input to the bale mover, and each frame places the player by
 * the bale animation's progress.
 */
using UltEvents;
using UnityEngine;

public sealed class TrainingstationController : BaleChallengeController
{
    [SerializeField] private Animator baleAnimator;
    [SerializeField] private Transform player;
    [SerializeField] private Transform jumpPos;
    [SerializeField] private Transform balePos;
    [SerializeField] private GameObject UI;
    [SerializeField] private Transform location;
    [SerializeField] private MultiDialog dialog;
    [SerializeField] private Transform dialogCamera;
    [SerializeField] private TrickInfoSet defaultTricks;
    [SerializeField] private TrickInfoSet leftTricks;
    [SerializeField] private TrickInfoSet rightTricks;

    private Enterable enterable;
    private Billboard billboard;
    private Quaternion startRotation;
    /// <summary>
    /// One flag per trick type: 0 quick, 1 medium, 2 long.
    /// </summary>
    private bool[] trickCounter;

    [SerializeField] private PlayAudio trickAudio;
    [SerializeField] private uint shortTrickScore;
    [SerializeField] private uint mediumTrickScore;
    [SerializeField] private uint longTrickScore;

    [SerializeField] private Events events;

    private int lastTrickIndex = 0;

    public enum ComboStage { None, Stage1, Stage2 }

    [System.Serializable]
    private struct Events
    {
        public UltEvent onStartTrick;
        public UltEvent onFinishTrick;
    }

    public ComboStage comboStage { get; private set; } = ComboStage.None;

    public bool won { get; set; } = false;

    public sealed override bool isGrounded => false;

    public override void OnStartTrick() => events.onStartTrick.Invoke();

    public override void OnFinishTrick() => events.onFinishTrick.Invoke();

    private void Start()
    {
        enterable = GetComponent<Enterable>();
        billboard = GetComponent<Billboard>();
        startRotation = transform.rotation;
    }

    private void OnEnable()
    {
        SwitchJumpAction(QuickTrickStart, null);
        SwitchAttackAction(MediumTrickStart, null);
        SwitchThrowAction(LongTrickStart, null);
        // Recreating the flags on each enable forgets tricks from an earlier session.
        trickCounter = new bool[3];
    }

    private void OnDisable()
    {
        // Clearing the bindings stops the buttons from starting tricks while disabled.
        SwitchJumpAction(null, null);
        SwitchAttackAction(null, null);
        SwitchThrowAction(null, null);
    }

    private void Trick(TrickType trickType, ref TrickInfo trickInfo, int index, uint score, float duration)
    {
        // Presses made while an animation plays set no flag and play no audio.
        if (animationController.animationIsPlaying)
            return;

        trickCounter[index] = true;
        currentTrick = trickType;
        lastTrick = trickInfo.name;

        trickAudio.PlayClip(trickInfo.audio);
        animationController.PlayTrick(score, lastTrick, duration, this);
    }

    /// <summary>
    /// Picks a set other than the last one used. Random.Range(0, 2) gives 0 or 1, and values at or
    /// above the last index move up by one; example: with last 1, 0 stays 0 and 1 becomes 2. The
    /// first pick is left or right. The getter runs even when Trick then ignores the press.
    /// </summary>
    private ref TrickInfoSet usedTricks
    {
        get
        {
            int rnd = Random.Range(0, 2);
            if (rnd >= lastTrickIndex) rnd++;
            lastTrickIndex = rnd;
            switch (rnd)
            {
                case 0: return ref defaultTricks;
                case 1: return ref leftTricks;
                case 2: return ref rightTricks;
                default: return ref defaultTricks;
            }
        }
    }

    private void QuickTrickStart() => Trick(TrickType.Quick, ref usedTricks.quickTrick, 0, shortTrickScore, 0.3f);

    private void MediumTrickStart()
    {
        // Medium only raises the combo from None to Stage1, while Long always sets Stage2.
        if (comboStage == ComboStage.None)
            comboStage = ComboStage.Stage1;

        Trick(TrickType.Medium, ref usedTricks.mediumTrick, 1, mediumTrickScore, 1f);
    }

    private void LongTrickStart()
    {
        comboStage = ComboStage.Stage2;
        Trick(TrickType.Long, ref usedTricks.longTrick, 2, longTrickScore, 2);
    }

    public void StartTraining()
    {
        // The block stays on until the fade callback has entered the player and shown the UI.
        PlayerInfo.blocked = true;
        PlayerInfo.Fade(() =>
        {
            dialog.gameObject.SetActive(false);
            animationController.ResetAirScore();
            enterable.Enter(PlayerInfo.GetMainPlayer());
            if (billboard)
                billboard.enabled = true;
            player.gameObject.SetActive(true);
            Inventory.SetShown(false);
            UI.SetActive(true);
            PlayerInfo.blocked = false;
        });
    }

    public void Leave()
    {
        PlayerInfo.Fade(() =>
        {
            enterable.Exit().transform.SetPositionAndRotation(location.position, location.rotation);
            transform.rotation = startRotation;
            player.gameObject.SetActive(false);
            Inventory.SetShown(true);
            UI.SetActive(false);
            dialog.gameObject.SetActive(true);
            if (billboard)
                billboard.enabled = false;
            // Without a win, the dialog camera takes over and the dialog starts at the entry given
            // by how many trick types were used.
            if (!won)
            {
                PlayerInfo.SwitchCameras(dialogCamera, 0);
                dialog.StartDialogIndex(DialogIndex());
                dialog.SetDialog(0);
            }
        });
    }

    /// <summary>
    /// Counts and clears the flags; quick and long used give 2.
    /// </summary>
    private int DialogIndex()
    {
        int result = 0;
        for (int i = 0; i < trickCounter.Length; i++)
        {
            if (trickCounter[i])
            {
                result++;
                trickCounter[i] = false;
            }
        }
        return Mathf.Clamp(result, 0, 3);
    }

    private void FixedUpdate()
    {
        UpdateDevices();
        baleMover.MoveInput(relativeMovement.x, animationController);
    }

    private void Update()
    {
        // Uses jumpPos while layer 0's current state is below one full cycle, then balePos.
        player.position = baleAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ? jumpPos.position : balePos.position;
    }
}
