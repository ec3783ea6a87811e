using System.Collections;
using UnityEngine;

/// <summary>
/// Turns the object around a world axis, speed turns per second (through its rigidbody when it has one).
/// </summary>
public sealed class AxisRotator : MaybePhysical {
    public float speed = 1;
    [SerializeField] private Vector3 axis = Vector3.up;
    private Coroutine updating;

    private void OnEnable() {
        _myTransform = transform;
        updating = StartCoroutine(Updating());
    }

    private void OnDisable() {
        if (updating != null) {
            StopCoroutine(updating);
        }
        updating = null;
    }

    private IEnumerator Updating() {
        while (true) {
            SetRotation(Quaternion.AngleAxis(speed * updateDeltaTime * 360, axis) * _myTransform.rotation);
            yield return yieldUpdate;
        }
    }
}
