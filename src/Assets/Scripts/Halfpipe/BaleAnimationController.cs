/*
 * Drives the rider's trick animations, score display and sound for the halfpipe. PlayTrick starts
 * an animator state and schedules CountTrick for when the trick's duration ends. Meanwhile Turn,
 * fed by BaleMover, adds up spin that sets the multiplier CountTrick applies to the trick's base
 * score. Points gather in airScore during a jump; AddAirScoreToScore moves them into score, or
 * ResetAirScore drops them, and StopTrick cancels a pending CountTrick. UpdateAudio runs every
 * frame with the air state and uses one-shot flags so that jump, landing and swoosh sounds start
 * once per change.
 */
using System.Collections;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public sealed class BaleAnimationController : MonoBehaviour
{
  [System.Serializable]
  private class ScoreEvent : UltEvent<uint> { };

  [SerializeField] private ScoreEvent onScoreChanged;
  private uint _score;
  public uint score {
    get => _score;
    set {
      if (_score == value) {
        return;
      }
      
      _score = value;
      totalScore.text = value.ToString();
      onScoreChanged.Invoke(value);
    }
  }
  
  
  // air score resets after done with a jump
  // should only be called by the properties
  uint _airScore;
  private uint airScore {
    get => _airScore;
    set {
      if (_airScore == value) {
        return;
      }

      _airScore = value;
      currentAirScore.text = "+" + value.ToString();
    }
  }

  /// <summary>
  /// Net spin in turns since OnGroundLeave zeroed it, counted whether or not a trick is playing;
  /// HalfpipeController needs more than a quarter turn of it for a perfect landing.
  /// </summary>
  public float totalAngle { get; private set; }
  
  string tricksDone;
  uint currentOneEighty;
  float currentAngle;
  uint multiplicationFactor;
  bool lastTrickFinished;
  uint lastTrick;

  [SerializeField] private Text lastTricksList;
  [SerializeField] private Text lastTrickScore;
  [SerializeField] private Text currentAirScore;
  [SerializeField] private Text multiplicator;
  [SerializeField] private Text lastTrickName;
  [SerializeField] private Text totalScore;
  [SerializeField] private Text oneEighty;

  Animator animator;
  
  [System.Serializable]
  struct AudioPlayers
  {
    public PlayAudio trickVoice;
    public PlayAudio camera;
    public PlayAudio score;
    public PlayAudio roll;
    public PlayAudio steps;
    public PlayAudio landing;
    public PlayAudio scratch;
    public PlayAudio trickSwoosh;
    public PlayAudio playerJump;
    public PlayAudio boardMovement;
    public PlayAudio boardJump;
    public PlayAudio rotation;
    public PlayAudio halfpipeSwoosh;
  }
  [SerializeField] private AudioPlayers audioPlayers;
  bool landingAudio;
  bool jumpingAudio;
  bool rightSide;
  bool isFadeOut;
  bool heightReached;
  private Coroutine playingTrick;

  private void Awake()
  {
    animator = GetComponent<Animator>();
    multiplicator.text = null;
    totalScore.text = score.ToString();

    ClearTexts();

    audioPlayers.roll.UnMuteAudio();
    audioPlayers.steps.UnMuteAudio();
  }

  private void Start()
  {
    ResetTurn();
  }

  /// <summary>
  /// True until layer 0's current state has played through once (normalized time 1); trick
  /// blocking, crash landings and step sounds all depend on it.
  /// </summary>
  public bool animationIsPlaying => animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;

  public void Turn(float angle)
  {
    totalAngle += angle;
    if (!animationIsPlaying) {
      return;
    }

    currentAngle += angle;
    float abs = Mathf.Abs(currentAngle);

    // Counts completed half turns; angles are in turns, so abs 1.2 gives Floor(2.4)=2, which is
    // 360, and the branches below pick factor 4.
    currentOneEighty = (uint)Mathf.Floor(abs * 2) * 180;
    if (abs < 0.5f) {
      multiplicationFactor = 1;
    }
    else if (abs < 1f) {
      multiplicationFactor = 2;
    }
    else if (abs < 1.5f) {
      multiplicationFactor = 4;
    }
    else if (abs < 2f) {
      multiplicationFactor = 6;
    } else {
      multiplicationFactor = 8;
    }
    oneEighty.text = currentOneEighty == 0 ? null : currentOneEighty.ToString();
    multiplicator.text = multiplicationFactor == 1 ? null : "×" + multiplicationFactor.ToString();
  }

  public void ResetScore()
  {
    score = 0;
  }

  public void ResetTurn()
  {
    multiplicationFactor = 1;
    oneEighty.text = null;
    multiplicator.text = null;
    currentAngle = 0;
  }

  public void OnGroundLeave()
  {
    totalAngle = 0;
  }

  public void OnCrash()
  {
    transform.Rotate(0f, 90f, 0f);
    audioPlayers.trickVoice.StopClip();
    audioPlayers.score.StopClip();
    audioPlayers.landing.StopClip();
    audioPlayers.trickSwoosh.StopClip();
    audioPlayers.score.ResetPitch();
    audioPlayers.roll.MuteAudio();
    audioPlayers.steps.MuteAudio();

    audioPlayers.scratch.PlayClipNoOverlap();
  }

  public void OnPerfectLanding()
  {
    audioPlayers.landing.PlayClipNoOverlap();
  }

  /// <summary>
  /// landingAudio and jumpingAudio flip at each change of state, so the board jump and landing
  /// clips start once per phase; isFadeOut keeps the rotation fade from restarting on every
  /// grounded frame.
  /// </summary>
  public void UpdateAudio(bool inAir)
  {
    if (inAir) {
      landingAudio = false;
      isFadeOut = false;
      if (!jumpingAudio) {
        audioPlayers.boardJump.PlayClip(0);
        audioPlayers.rotation.source.Play();
        jumpingAudio = true;
      }

      if (transform.position.y < 6 && !heightReached) {
        audioPlayers.halfpipeSwoosh.PlayClip(0);
        heightReached = true;
      }
      else if (transform.position.y > 6) {
        heightReached = false;
      }
    }
    else {
      if (!audioPlayers.roll.cr_running) {
        StartCoroutine(PlayAudio.FadeOut(audioPlayers.roll.source, 0.5f, audioPlayers.roll, 0.5f));
      }
      if (!audioPlayers.boardMovement.cr_running) {
        StartCoroutine(PlayAudio.FadeOut(audioPlayers.boardMovement.source, 0.5f, audioPlayers.boardMovement, 0.5f));
      }
      if (!audioPlayers.rotation.cr_running && !isFadeOut) {
        StartCoroutine(PlayAudio.FadeOut(audioPlayers.rotation.source, 0.1f, audioPlayers.rotation));
        isFadeOut = true;
      }

      audioPlayers.score.ResetPitch();

      audioPlayers.roll.PlayClipNoOverlap();
      jumpingAudio = false;

      if (!landingAudio) {
        audioPlayers.boardMovement.PlayClip(0);
        landingAudio = true;
      }
    }
    if (!animationIsPlaying) {
      audioPlayers.steps.PlayClipNoOverlap();
    }
  }

  /// <summary>
  /// The trick name is also the animator state, restarted from time 0, and the spin counters reset
  /// so only rotation during this trick scores; duration is added to the controller's
  /// trickDuration, and the handle of the delayed CountTrick is kept so StopTrick can cancel it.
  /// </summary>
  public void PlayTrick(uint score, string trick, float duration, BaleChallengeController controller)
  {
    lastTrickScore.text = score.ToString();
    lastTrick = score;
    animator.Play(trick, -1, 0);
    controller.playerController.AnimateTrick(duration);

    lastTrickName.text = controller.lastTrick;
    currentOneEighty = 0;

    currentAngle = 0;

    audioPlayers.playerJump.PlayClip(0);
    audioPlayers.trickVoice.PlayClipNoOverlap();
    StartCoroutine(PlayAudio.PlayAfterSeconds(1, duration, audioPlayers.playerJump));
    StartCoroutine(PlayAudio.FadeOutForSeconds(audioPlayers.rotation.source, 0.1f, audioPlayers.rotation, duration - 0.1f));

    StartCoroutine(Flashing());
    StartCoroutine(DelayedFlashing(duration));

    controller.OnStartTrick();
    controller.trickDuration += duration;
    playingTrick = Utilities.InvokeDelayed(this, () => { CountTrick(controller); }, duration);
  }

  /// <summary>
  /// Scores the finished trick: a base of 100 with 1.2 turns of spin gives factor 4, adds 400 to
  /// airScore and appends "360 Name 400P" to the list.
  /// </summary>
  void CountTrick(BaleChallengeController controller)
  {
    string lastTrickName = controller.lastTrick;
    uint scoreAdded = lastTrick * multiplicationFactor;
    airScore += scoreAdded;
    audioPlayers.score.PlayClipPitch();
    // ResetTurn clears the angle and factor but not currentOneEighty, so the label built below
    // still shows this trick's spin.
    ResetTurn();
    string sOneEighty = currentOneEighty == 0 ? "" : currentOneEighty.ToString() + " ";
    tricksDone += string.Format("{0}{1} {2}P\n", sOneEighty, lastTrickName, scoreAdded);
    lastTricksList.text = tricksDone;
    multiplicator.text = " ";
    this.lastTrickName.text = null;

    controller.OnFinishTrick();
    playingTrick = null;
  }

  /// <summary>
  /// On a crash landing this cancels the pending CountTrick, so the unfinished trick earns nothing
  /// and never calls OnFinishTrick, then forces the Idle state.
  /// </summary>
  public void StopTrick()
  {
    if (playingTrick == null) {
      return;
    }

    StopCoroutine(playingTrick);
    playingTrick = null;
    animator.Play("Idle", -1, 0);
  }

  private void ClearTexts()
  {
    multiplicator.text = string.Empty;
    lastTricksList.text = string.Empty;
    currentAirScore.text = string.Empty;
    lastTrickName.text = string.Empty;
  }

  public void AddAirScoreToScore()
  {
    score += airScore;

    if (airScore >= 1500) {
      audioPlayers.camera.PlayClipNoOverlap();
    }
    ResetAirScore();
  }

  public void ResetAirScore()
  {
    tricksDone = string.Empty;
    airScore = 0;
    currentOneEighty = 0;
    multiplicationFactor = 1;

    ClearTexts();
  }

  /// <summary>
  /// Sets emission 3 on every child renderer's material for 0.05 s and then back to 0; PlayTrick
  /// runs it at the start of a trick and, through DelayedFlashing, again at its end.
  /// </summary>
  IEnumerator Flashing()
  {
    var bodyparts = GetComponentsInChildren<Renderer>();
    foreach (var part in bodyparts) {
      part.material.SetFloat(ShaderID.noRegion.emission, 3f);
    }

    yield return new WaitForSeconds(0.05f);

    foreach (var part in bodyparts) {
      part.material.SetFloat(ShaderID.noRegion.emission, 0f);
    }
  }

  IEnumerator DelayedFlashing(float seconds)
  {
    yield return new WaitForSeconds(seconds);
    yield return Flashing();
  }
}
