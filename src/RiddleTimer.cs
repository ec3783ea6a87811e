/*
 * A UI timer slot. Awake records the clock image's starting fill as the maximum, and SetTime
 * scales a 0–1 ratio against it. StartTimer and FinishTimer only fire their serialized events.
 */
using UnityEngine;
using UnityEngine.UI;
using UltEvents;

[RequireComponent(typeof(CanvasGroupFader))]
public sealed class RiddleTimer : MonoBehaviour
{
  public CanvasGroupFader canvasGroupFader { get; private set; }

  [SerializeField] Image icon;
  [SerializeField] Image clock;

  float maxFill = 1;

  [SerializeField] UltEvent onStartTimer;
  [SerializeField] UltEvent onFinishTimer;

  void Awake() {
    // The fill set in the editor becomes the value that a ratio of 1 maps to.
    maxFill = clock.fillAmount;
    canvasGroupFader = GetComponent<CanvasGroupFader>();
  }

  public void StartTimer() {
    onStartTimer.Invoke();
  }

  public void FinishTimer() {
    onFinishTimer.Invoke();
  }

  public void SetIcon(Sprite sprite) {
    icon.sprite = sprite;
  }

  public void SetTime(float ratio) {
    clock.fillAmount = ratio * maxFill;
  }
}
