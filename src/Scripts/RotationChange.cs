/*
 * Turns this object about axis, relative to its rotation at Awake. currentAngle moves toward a
 * goal at speed degrees per second, while SetAngle jumps there instantly.
 */
using UnityEngine;

public sealed class RotationChange : MonoBehaviour
{
    /// <summary>
    /// The exact comparison holds because the step snaps currentAngle to targetAngle when it
    /// overshoots.
    /// </summary>
    public bool atGoal => currentAngle == targetAngle;

    [SerializeField] private float speed = 10f;
    [SerializeField] private Vector3 axis = Vector3.right;

    private float currentAngle;
    private float targetAngle;

    private Quaternion startRotation;

    private Transform _myTransform;

    private void Awake()
    {
        _myTransform = transform;
        startRotation = _myTransform.rotation;
    }

    /// <summary>
    /// axis is applied after startRotation, so it is taken in the object's starting local frame.
    /// </summary>
    public void RefreshRotation() => _myTransform.rotation = startRotation * Quaternion.AngleAxis(currentAngle, axis);
    public void SetGoalAngle(float angle) => targetAngle = angle;

    public void SetAngle(float angle)
    {
        currentAngle = angle;
        targetAngle = angle;
        RefreshRotation();
    }

    private void Update()
    {
        if (atGoal) return;
        if (currentAngle < targetAngle)
        {
            // speed 10 at 0.02 s per frame moves 0.2 degrees, so a goal 1 degree away takes 5
            // frames.
            currentAngle += speed * Time.deltaTime;
            if (currentAngle > targetAngle) currentAngle = targetAngle;
        }
        else
        {
            currentAngle -= speed * Time.deltaTime;
            if (currentAngle < targetAngle) currentAngle = targetAngle;
        }
        RefreshRotation();
    }
}
