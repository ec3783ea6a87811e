using UnityEngine;

/// <summary>
/// The bar shown above a player who holds a ball: its cursor runs up and down the bar, and the zone under the cursor
/// decides how the ball flies when it is shot (<see cref="BallShooter"/>).
/// </summary>
public sealed class PowerBar: MonoBehaviour
{
  /// <summary>Fail, Succeed and Direct are the bar's zones; a ball shot from the Succeed zone hits the basket: Hit.</summary>
  public enum State { Fail, Succeed, Direct, Hit }

  [SerializeField] private float cycleDuration = 1.5f;
  [SerializeField, Range(0f, 1f)] private float succeedSize = 0.4f;
  [SerializeField, Range(0f, 1f)] private float directSize = 0.1f;
  [SerializeField] private Transform cursor;
  [SerializeField] private float length = 1f;
  /// <summary>Where set, the zones whose x scale gives the Succeed and Direct sizes (the Stadt-Rally scales them by distance).</summary>
  [SerializeField] private Transform succeedZone, directZone;

  private float startTime;

  /// <summary>The cursor's place on the bar, from 0 to 1 and back once a cycle.</summary>
  private float value
  {
    get
    {
      float cycle = (Time.time - startTime) / cycleDuration % 1f;
      return 1f - Mathf.Abs(1f - 2f * cycle);
    }
  }

  public State state
  {
    get
    {
      float distance = Mathf.Abs(value - 0.5f) * 2f;
      if (distance <= (directZone ? directZone.localScale.x : directSize)) { return State.Direct; }
      return distance <= (succeedZone ? succeedZone.localScale.x : succeedSize) ? State.Succeed : State.Fail;
    }
  }

  private void OnEnable()
  {
    startTime = Time.time;
  }

  private void Update()
  {
    cursor.localPosition = Vector3.right * ((value - 0.5f) * length);
  }
}
