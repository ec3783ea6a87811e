/*
 * StartMovement starts a coroutine that moves this object along a parabola to goal. The coroutine
 * waits for Utilities.ParabolaMovement with an upward offset of height over duration, and then
 * invokes onFinishMovement. Calling StartMovement again during a move starts a second coroutine
 * alongside the first.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class ParabolaMover: MonoBehaviour
{
  [SerializeField] private float height = 1f;
  [SerializeField] private float duration = 1f;
  [SerializeField] private OffsetTransform goal;
  [SerializeField] private UltEvent onFinishMovement;

  public void StartMovement()
  {
    StartCoroutine(ParabolaMovement());
  }

  private IEnumerator ParabolaMovement()
  {
    yield return Utilities.ParabolaMovement(this.transform, this.goal, Vector3.up * this.height, this.duration);
    this.onFinishMovement.Invoke();
  }
}
