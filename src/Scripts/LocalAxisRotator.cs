/*
 * Spins this transform about a local axis at speed turns per second, using per-frame or fixed-step
 * timing. The spinning runs in a coroutine that starts on enable and stops on disable.
 */
using System.Collections;
using UnityEngine;

public sealed class LocalAxisRotator : MaybePhysical {
    [SerializeField] private float speed = 1;
    [SerializeField] private Vector3 axis = Vector3.up;
    [SerializeField] private bool fixedUpdate = false;
    private Coroutine updating;

    private void OnEnable() {
        _myTransform = transform;
        updating = StartCoroutine(Updating());
    }

    private void OnDisable() {
        StopCoroutine(updating);
        updating = null;
    }

    private IEnumerator Updating() {
        // Yielding null resumes next frame; with fixedUpdate it resumes each fixed step instead.
        YieldInstruction yieldUpdate = null;
        if (fixedUpdate) {
            yieldUpdate = Utilities.yieldFixedUpdate;
        }
        while (true) {
            float delta = fixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;
            // With speed 1 and a delta of 0.02, each step turns 7.2 degrees.
            _myTransform.localRotation *= Quaternion.AngleAxis(speed * delta * 360, axis);

            yield return yieldUpdate;
        }
    }
}
