/*
 * Grows or shrinks the object from its Awake scale along scaleVector in steps of stageOffset,
 * moving at speed per second in FixedUpdate. startEvent fires on the first step of a move, and
 * stopEvent fires when the target is reached.
 */
using UnityEngine;
using UltEvents;

public sealed class ScaleChange : MonoBehaviour
{
    [SerializeField] private UltEvent startEvent;
    [SerializeField] private UltEvent stopEvent;

    [SerializeField] private float stageOffset = 1;

    [SerializeField] private float speed = 1f;
    [SerializeField] private Vector3 scaleVector = Vector3.up;

    private float currentOffset;
    private float targetOffset;
    
    private Vector3 startScale;

    private void Awake() => startScale = transform.localScale;

    /// <summary>
    /// Absolute stage: stageOffset 0.5 and index 3 aim at offset 1.5, that is startScale + 1.5 *
    /// scaleVector.
    /// </summary>
    public void SetStage(int index) => targetOffset = index * stageOffset;
    /// <summary>
    /// Snaps to the target without invoking stopEvent or resetting startTrigger.
    /// </summary>
    public void FinishAction() { currentOffset = targetOffset; RefreshScale(); }
    /// <summary>
    /// Relative: adds index stages to the current target.
    /// </summary>
    public void ChangeStage(int index) => targetOffset += index * stageOffset;

    private void Stop() { stopEvent.Invoke(); startTrigger = true; }
    private void StartEvent() => startEvent.Invoke();

    /// <summary>
    /// Set again on arrival, so the next move fires startEvent.
    /// </summary>
    private bool startTrigger = true;
    private void FixedUpdate()
    {
        if (currentOffset == targetOffset) return;
        if (currentOffset < targetOffset)
        {
            currentOffset += speed * Time.fixedDeltaTime;
            if (startTrigger) { startTrigger = false; StartEvent(); }
            // Clamping to the target makes the early-return equality check exact on the next step.
            if (currentOffset >= targetOffset)
            {
                currentOffset = targetOffset;
                Stop();
            }
        }
        else
        {
            currentOffset -= speed * Time.fixedDeltaTime;
            if (startTrigger) { startTrigger = false; StartEvent(); }
            if (currentOffset <= targetOffset)
            {
                currentOffset = targetOffset;
                Stop();
            }
        }
        RefreshScale();
    }

    private void RefreshScale() => transform.localScale = startScale + scaleVector * currentOffset;
}
