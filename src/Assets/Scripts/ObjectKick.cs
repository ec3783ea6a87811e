/*
 * KickToPoint flies this object along a parabola to the target. The rigidbody is made kinematic
 * with no gravity so physics does not fight the scripted motion, and both are restored when the
 * movement ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Entities;

public sealed class ObjectKick : MonoBehaviour
{
    [SerializeField]
    private OffsetTransform target;

    [SerializeField]
    private float kickSpeed;

    private IEnumerator Flying()
    {
        var rigid = GetComponent<Rigidbody>();
        rigid.isKinematic = true;
        rigid.useGravity = false;

        yield return Utilities.VelocityParabolaMovement(transform, target, Vector3.up, kickSpeed);

        rigid.isKinematic = false;
        rigid.useGravity = true;
    }

    public void KickToPoint()
    {
        StartCoroutine(Flying());
    }
}
