/*
 * Points this camera at a target once at start and then, depending on the mode, keeps looking at
 * it or keeps the starting offset to it.
 */
using System;
using UnityEngine;

public sealed class FocusCamera : MonoBehaviour
{
    [Serializable]
    public enum FollowTarget {Off, Rotation, Movement}

    [SerializeField] private Transform target;
    [SerializeField] private FollowTarget followTarget;

    private Vector3 offset;

    private void Start() {
        if ((bool)target) {
            transform.LookAt(target.position);
            // The offset is captured only here, so Movement mode moves by the start offset without
            // turning the camera.
            offset = transform.position - target.position;
        }
    }

    public void FixedUpdate() {
        if (!target)
            return;
        
        switch (followTarget) {
            case FollowTarget.Rotation:
                transform.LookAt(target.position);
                break;
            case FollowTarget.Movement:
                transform.position = target.position + offset;
                break;
        }

    }
}
