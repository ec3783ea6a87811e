/*
 * Each LateUpdate finds the object tagged "Player", moves smoothSpeed of the remaining way toward
 * its position plus offset, and looks at it. With 0.125, each frame closes 12.5% of the gap.
 */
using UnityEngine;

public sealed class CameraFollow : MonoBehaviour
{
    [SerializeField] float smoothSpeed = 0.125f;

    private Transform target;

    public Vector3 offset;

    private void LateUpdate()
    {
        target = GameObject.FindWithTag("Player").GetComponent<Transform>();

        Vector3 destination = target.position + offset;
        Vector3 smoothPos = Vector3.Lerp(transform.position, destination, smoothSpeed);

        transform.position = smoothPos;
        transform.LookAt(target);
    }

}
