/*
 * Spins the bale around the world up axis every physics step and, from a separately steered child
 * object, decides how a landing will count. HalfpipeController sets speed and direction on each
 * landing; MoveInput adds the player's steering and reports it to BaleAnimationController.Turn.
 */
using UnityEngine;

public sealed class BaleMover : MonoBehaviour
{
  [SerializeField] private float perfectLandingAngle = 15;
  [SerializeField] private float crashAngle = 45;
  public float rotationSpeed;
  public float turnSpeed;
  [SerializeField] private GameObject rotatingBallen;

  float rotationFactor = 1;
  public bool shouldCrash { get; private set; }
  public bool perfectLanding { get; private set; }

  private void OnEnable()
  {
    shouldCrash = false;
    perfectLanding = false;
  }

  public void RefreshDirection(bool direction)
  {
    // reset rotating
    float angle = Vector3.SignedAngle(rotatingBallen.transform.right, Vector3.right, Vector3.up);
    rotatingBallen.transform.Rotate(0, angle, 0);

    rotationFactor = (direction) ? -1 : 1;
  }

  public void MoveInput(float speed, BaleAnimationController animationController)
  {
    // Angle is in turns: the child rotates by angle*360 degrees.
    float angle = speed * turnSpeed * Time.fixedDeltaTime;
    rotatingBallen.transform.Rotate(0, angle * 360, 0);
    animationController.Turn(angle);
  }

  private void FixedUpdate()
  {
    transform.Rotate(0f, rotationSpeed * rotationFactor * Time.fixedDeltaTime * 360f, 0f, Space.World);

    // calculate crashing
    float angle = Vector3.Angle(rotatingBallen.transform.right, Vector3.back);
    if (angle > 90) {
      angle = 180 - angle;
    }
    angle = 90 - angle;

    perfectLanding = angle <= perfectLandingAngle;
    shouldCrash = angle >= crashAngle;
  }
}
