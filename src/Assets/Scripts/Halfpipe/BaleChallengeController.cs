/*
 * Abstract base for halfpipe challenges that links the bale's animation controller, player
 * controller and mover, and holds the trickDuration total and the OnStartTrick/OnFinishTrick hooks
 * that BaleAnimationController.PlayTrick uses.
 */
using UnityEngine;

public abstract class BaleChallengeController : Player
{
  protected enum TrickType {Quick, Medium, Long}
  [System.Serializable]
  protected struct TrickInfo {
    /// <summary>
    /// Also used as the animator state name that PlayTrick plays.
    /// </summary>
    public string name;
    public uint audio;
  }
  [System.Serializable]
  protected struct TrickInfoSet {
    public TrickInfo quickTrick;
    public TrickInfo mediumTrick;
    public TrickInfo longTrick;
  }

  protected TrickType currentTrick;

  public float trickDuration { get; set; }
  public string lastTrick { get; protected set; } = " ";

  public BaleAnimationController animationController;
  public HalfpipePlayerController playerController;
  [SerializeField] protected BaleMover baleMover;

  public abstract void OnStartTrick();
  public abstract void OnFinishTrick();
}
