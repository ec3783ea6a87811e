/*
 * Hands out riddle timers from a fixed serialized set through a static instance assigned in Awake.
 * Activity is tracked only by whether a timer's GameObject is active.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class RiddleTimerManager : MonoBehaviour
{
  static RiddleTimerManager self;

  [SerializeField] RiddleTimer[] riddleTimers;

  void Awake() {
    self = this;
  }

  /// <summary>
  /// Activates and returns the first inactive timer with the given icon, or returns null when every
  /// timer is in use.
  /// </summary>
  public static RiddleTimer NewRiddleTimer(Sprite icon) {
    foreach(RiddleTimer riddleTimer in self.riddleTimers) {
      if (!riddleTimer.gameObject.activeSelf) {
        riddleTimer.gameObject.SetActive(true);
        riddleTimer.SetIcon(icon);
        return riddleTimer;
      }
    }
    return null;
  }

  /// <summary>
  /// Deactivates the timer and resets it to full fill and fully transparent, marked as not shown,
  /// ready for reuse.
  /// </summary>
  public static void RemoveRiddleTimer(RiddleTimer riddleTimer) {
    riddleTimer.gameObject.SetActive(false);
    riddleTimer.SetTime(1);
    riddleTimer.canvasGroupFader.group.alpha = 0;
    riddleTimer.canvasGroupFader.shown = false;
  }
}
