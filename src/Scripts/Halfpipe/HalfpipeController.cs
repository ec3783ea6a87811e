/*
 * Moves the player's bale along a halfpipe made of linePoints and runs the challenge's scoring and
 * timing. FixedUpdate steps toward nextPos at actualSpeed. NextWaypoint walks the points, sends
 * the bale straight up above the last one, flips direction at the apex and lands it back on that
 * point, calling OnGroundLeave and OnGroundEnter at those changes. duration sets both jump height
 * and ground speed, and each landing shrinks or grows it depending on crashes, perfect landings
 * and time spent in tricks. Button handlers only record a press, which FixedUpdate turns into a
 * trick once one is allowed.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

public sealed class HalfpipeController : BaleChallengeController
{
  [System.Serializable]
  private struct Events
  {
    public UltEvent onEnterHalfpipe;
    public UltEvent onLeaveHalfpipe;
    public UltEvent onStartTrick;
    public UltEvent onFinishTrick;
    public UltEvent onReachHighestPoint;
    public UltEvent onEnterHalfpipeForward;
    public UltEvent onLeaveHalfpipeForward;
    public UltEvent onEnterHalfpipeBackwards;
    public UltEvent onLeaveHalfpipeBackwards;
    public UltEvent onEnterHalfpipeWithFail;
  }

  [SerializeField] private CameraRotator cameraRotator;

  [SerializeField] private Countdown countdown;
  [SerializeField] private HalfpipeTextureChange textureChange;

  [SerializeField] private Transform[] linePoints;
  [SerializeField] private Image PerfectLandingImage;

  [SerializeField] private TrickInfoSet defaultTricks;
  [SerializeField] private TrickInfoSet leftTricks;
  [SerializeField] private TrickInfoSet rightTricks;

  [SerializeField] private float rotationSpeedFactor;
  [SerializeField] private float punishmentFactor = 0.5f;
  [SerializeField] private float perfectLandingBoostFactor = 2;
  [SerializeField] private float defaultSlowdownFactor = 0.9f;

  [SerializeField] private Events events;

  float actualSpeed;

  public bool rising { get; private set; }

  [SerializeField] private uint shortTrickScore;
  [SerializeField] private uint mediumTrickScore;
  [SerializeField] private uint longTrickScore;

  uint waypointIndex = 0;
  public bool movingForward { get; private set; } = true;
  public bool inAir { get; private set; } = true;
  float duration;

  [SerializeField] private PlayAudio trickAudio;

  private ComboStage lastComboStage = ComboStage.None;

  private Transform startPoint { get => linePoints[0];  }
  private Transform endPoint { get => linePoints[linePoints.Length - 1]; }

  int lastTrickIndex = -1;

  TrickType chosenTrick;
  float trickPressTime = -1000;

  public HalfpipeChallenge halfpipeChallenge { get; set; }
  float maxHeight { get => halfpipeChallenge.maxHeight; }
  float maxDuration { get => halfpipeChallenge.maxDuration; }

  Vector3 nextPos;

  /// <summary>
  /// With these formulas, a vertical launch at groundSpeed under a constant deceleration of
  /// 8·maxHeight/maxDuration² peaks at height after duration/2 s, so duration is the airtime;
  /// maxHeight 10, maxDuration 2 and duration 1 give speed 10 and height 2.5.
  /// </summary>
  private float groundSpeed {
    get => maxHeight * duration / (Mathf.Pow(maxDuration, 2)) * 4;
  }
  private float height {
    get => maxHeight * Mathf.Pow(duration / maxDuration, 2);
  }

  public bool crashed { get; private set; } = false;

  // the amount of tricks the player did in a row
  public enum ComboStage {
    None,
    Stage1, // 2T
    Stage2, // 2T 2T
  }
  public ComboStage comboStage { get; private set; } = ComboStage.None;

  /// <summary>
  /// Draws 0 or 1 and steps past lastTrickIndex, so the previous set is never repeated: after 1,
  /// the draws give 0 or 2. From the initial -1 the first pick is 1 or 2. Each read advances the
  /// choice, even when the Trick call then returns early.
  /// </summary>
  ref TrickInfoSet usedTricks {
    get {
      int random = UnityEngine.Random.Range(0, 2);
      if (random >= lastTrickIndex) {
        random++;
      }

      lastTrickIndex = random;

      switch (random) {
        case 0:
          return ref defaultTricks;
        case 1:
          return ref leftTricks;
        default:
          return ref rightTricks;
      }
    }
  }

  public sealed override bool isGrounded { get => !inAir; }

  private void Setup()
  {
    animationController.ResetAirScore();
    waypointIndex = 1;
    movingForward = true;
    rising = false;
    lastTrick = " ";
    crashed = false;
    inAir = false;
    trickDuration = 0f;
    comboStage = ComboStage.None;

    nextPos = startPoint.position;

    transform.position = nextPos;
    transform.rotation = Quaternion.identity;

    textureChange.SetMaterial(halfpipeChallenge.material);

    duration = halfpipeChallenge.initialDuration;

    if (halfpipeChallenge.duration > 0) {
      countdown.enabled = true;
      countdown.duration = halfpipeChallenge.duration;
    } else {
      countdown.enabled = false;
      // With no time limit the countdown is disabled and given a nonzero value, so FixedUpdate's
      // zero check does not call TimeUp.
      countdown.duration = 1f;
    }

    baleMover.turnSpeed = halfpipeChallenge.turnSpeed;

    actualSpeed = groundSpeed;
    baleMover.rotationSpeed = actualSpeed * rotationSpeedFactor;
    baleMover.RefreshDirection(movingForward);
  }

  public override void OnStartTrick()
  {
    lastComboStage = comboStage;
    comboStage = ComboStage.None;
    events.onStartTrick.Invoke();
  }

  /// <summary>
  /// Only a medium trick with no prior combo reaches Stage1, and a long trick always reaches
  /// Stage2; any other finish keeps the None set in OnStartTrick.
  /// </summary>
  public override void OnFinishTrick()
  {
    if (currentTrick == TrickType.Medium && lastComboStage == ComboStage.None) {
      comboStage = ComboStage.Stage1;
    } else if (currentTrick == TrickType.Long) {
      comboStage = ComboStage.Stage2;
    }
    events.onFinishTrick.Invoke();
  }

  private void OnEnable()
  {
    SwitchJumpAction(QuickTrickStart, null);
    SwitchAttackAction(MediumTrickStart, null);
    SwitchThrowAction(LongTrickStart, null);

    Setup();
  }

  private void OnDisable()
  {
    SwitchJumpAction(null, null);
    SwitchAttackAction(null, null);
    SwitchThrowAction(null, null);
  }

  /// <summary>
  /// Ignored on the ground or while an animation still plays; otherwise it clears the buffered
  /// press so it fires once.
  /// </summary>
  private void Trick(ref TrickInfo trickInfo, uint score, float duration)
  {
    if (!inAir) {
      return;
    }
    if (animationController.animationIsPlaying) {
      return;
    }

    trickPressTime = -1000;
    currentTrick = chosenTrick;
    lastTrick = trickInfo.name;
    trickAudio.PlayClip(trickInfo.audio);
    animationController.PlayTrick(score, lastTrick, duration, this);
  }

  public sealed override void SetScanMode(bool on)
  {
    scanMode = on;
  }

  public sealed override void SetApplyMode(bool on)
  {
    applyMode = on;
  }

  private void QuickTrickStart()
  {
    trickPressTime = Time.fixedTime;
    chosenTrick = TrickType.Quick;
  }
  private void MediumTrickStart()
  {
    trickPressTime = Time.fixedTime;
    chosenTrick = TrickType.Medium;
  }
  private void LongTrickStart()
  {
    trickPressTime = Time.fixedTime;
    chosenTrick = TrickType.Long;
  }

  private void Update()
  {
    animationController.UpdateAudio(inAir);
    playerController.UpdatePlayer(this);

    if (inAir) {
      var height = transform.position.y - endPoint.position.y;
      // Current height over the mean of maxHeight and this jump's peak: with maxHeight 10 and a
      // 2.5 peak, being at the peak gives 0.4, and a full-height jump reaches 1.
      float ratio = 2 * height / (maxHeight + this.height);
      cameraRotator.UpdateCamera(ratio);
    }
    else {
      cameraRotator.UpdateCamera(0f);
    }
  }

  private void OnGroundEnter()
  {
    inAir = false;

    events.onEnterHalfpipe.Invoke();
    if (movingForward) {
      events.onEnterHalfpipeForward.Invoke();
    } else {
      events.onEnterHalfpipeBackwards.Invoke();
    }

    // Ground speed is taken before duration changes, so the landing's outcome first shows on the
    // next jump.
    actualSpeed = groundSpeed;
    baleMover.rotationSpeed = actualSpeed * rotationSpeedFactor;
    baleMover.RefreshDirection(movingForward);

    // apply score
    if (animationController.animationIsPlaying || baleMover.shouldCrash) {
      comboStage = ComboStage.None;

      animationController.StopTrick();
      animationController.ResetAirScore();
      duration -= halfpipeChallenge.initialDuration;
      duration *= punishmentFactor;
      duration += halfpipeChallenge.initialDuration;
      crashed = true;
      events.onEnterHalfpipeWithFail.Invoke();

      trickDuration = 0;
      return;
    } else {
      animationController.AddAirScoreToScore();
    }

    // apply time
    if (baleMover.perfectLanding && Mathf.Abs(animationController.totalAngle) > 0.25f && trickDuration > 0) {
      PerfectLandingImage.gameObject.SetActive(true);
      animationController.OnPerfectLanding();
      trickDuration *= perfectLandingBoostFactor;
    }
    else {
      duration -= halfpipeChallenge.initialDuration;
      duration *= defaultSlowdownFactor;
      duration += halfpipeChallenge.initialDuration;
    }

    // Trick time adds less the longer duration already is: 2 s of boosted trick time,
    // increasedTrickDuration 0.5 and duration 2 add 0.5, capped at maxDuration.
    duration += trickDuration * halfpipeChallenge.increasedTrickDuration / duration;
    if (duration > maxDuration) {
      duration = maxDuration;
    }

    trickDuration = 0;
  }
  private void OnGroundLeave()
  {

    events.onLeaveHalfpipe.Invoke();
    if (movingForward) {
      events.onLeaveHalfpipeForward.Invoke();
    } else {
      events.onLeaveHalfpipeBackwards.Invoke();
    }


    PerfectLandingImage.gameObject.SetActive(false);

    inAir = true;
    rising = true;
    crashed = false;

    comboStage = ComboStage.None;
    animationController.OnGroundLeave();
  }

  /// <summary>
  /// Blocks the player and, after the fade, moves them to the first CheckPoint (inactive ones
  /// included) whose name matches location and fires its spawn event; nothing moves if none match.
  /// </summary>
  private void Respawn(string location)
  {
    var playerData = PlayerInfo.GetPlayer();
    if (playerData == null) {
      return;
    }

    playerData.cameraController.enabled = false;
    PlayerInfo.blocked = true;
    PlayerInfo.Fade(() => {
      playerData.cameraController.enabled = true;
      foreach (var check in FindObjectsOfType<CheckPoint>(true)) {
        if (location == check.name) {
          check.spawnEvent.Invoke();
          var playerTransform = playerData.player.transform;
          playerTransform.position = check.spawnTransform.position;
          playerTransform.rotation = check.spawnTransform.rotation;
          playerData.RefreshCamera();
          break;
        }
      }
    });
  }

  private void TimeUp()
  {
    foreach (var info in halfpipeChallenge.scoreInfos) {
      if (animationController.score >= info.score) {
        Respawn(info.location);
        return;
      }
    }
    Respawn(halfpipeChallenge.loseLocation);
  }

  // e.g. if index is exactly the length, set it to 0, else iterate til it is used
  private void NextWaypoint()
  {
    if (waypointIndex == 0) {
      OnGroundEnter();
    }

    // An index equal to the point count marks the apex: direction flips, and index 0 maps through
    // Length-1-i back to the same end point as the fall target. A jump at maxDuration can also
    // respawn the player at heightLocation here.
    if (waypointIndex == linePoints.Length) {
      waypointIndex = 0;
      movingForward = !movingForward;
      rising = false;
      events.onReachHighestPoint.Invoke();
      if (halfpipeChallenge.heightLocation != "" && duration == maxDuration) {
        Respawn(halfpipeChallenge.heightLocation);
      }
    } else {
      waypointIndex += 1;
    }

    if (waypointIndex < linePoints.Length) {
      uint newIndex = waypointIndex;

      if (!movingForward) {
        newIndex = (uint)linePoints.Length - waypointIndex - 1;
      }

      nextPos = linePoints[newIndex].position;
    }
    else {
      OnGroundLeave();
      nextPos = (movingForward ? endPoint : startPoint).position + Vector3.up * height;
    }
  }

  private void FixedUpdate()
  {
    UpdateDevices();

    if (countdown.duration == 0) {
      TimeUp();
    }

    // Presses stay valid for 0.2 s, so one made just before takeoff or before the previous
    // animation ends still fires.
    if (Time.fixedTime - trickPressTime <= 0.2f) {
      switch (chosenTrick) {
        case TrickType.Quick:  Trick(ref usedTricks.quickTrick, shortTrickScore, 0.3f); break;
        case TrickType.Medium: Trick(ref usedTricks.mediumTrick, mediumTrickScore, 1); break;
        case TrickType.Long:   Trick(ref usedTricks.longTrick, longTrickScore, 2f); break;
      }
    }
    if (inAir) {
      baleMover.MoveInput(relativeMovement.x, animationController);
    }

    var wayPointDifference = nextPos - transform.position;

    float wayPointDistance = wayPointDifference.magnitude;
    float speedDistance = actualSpeed * Time.fixedDeltaTime;

    if (wayPointDistance < speedDistance) {
      transform.position = nextPos;
      speedDistance -= wayPointDistance;
      NextWaypoint();
      wayPointDifference = nextPos - transform.position;
      wayPointDistance = wayPointDifference.magnitude;
    }

    transform.position += wayPointDifference / wayPointDistance * speedDistance;

    if (inAir) {
      float currentHeight = transform.position.y - endPoint.position.y;
      // Speed falls with height as v = v0·√(1 − h/height) and reaches zero at the peak; the 0.01
      // floor keeps the bale moving so it still reaches the apex target.
      actualSpeed = groundSpeed * Mathf.Sqrt(1f - currentHeight / height);
      if (actualSpeed < 0.01f) { actualSpeed = 0.01f; }
    }
  }
}
