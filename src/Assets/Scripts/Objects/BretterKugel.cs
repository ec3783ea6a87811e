using System;
using UltEvents;
using UnityEngine;

// The ball of a board: rolls into one of the board's holes while the boards are out.
public sealed class BretterKugel : MonoBehaviour
{
    // 0: at its start, 1-3: in that hole of its board, 4: fallen off
    public int current;

    [SerializeField] private Collider[] holes;
    [SerializeField] private UltEvent onHole;

    private Vector3 startPosition;
    private Quaternion startRotation;
    private bool free;

    private void Awake()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    private void OnTriggerEnter(Collider col)
    {
        int hole = Array.IndexOf(holes, col) + 1;
        if (!free || hole == 0)
            return;

        free = false;
        current = hole;
        onHole.Invoke();
    }

    public void ReactivateBretter()
    {
        free = true;
    }

    public void Reset()
    {
        current = 0;
        transform.SetPositionAndRotation(startPosition, startRotation);
        Rigidbody body = GetComponent<Rigidbody>();
        if (body)
            body.velocity = Vector3.zero;
    }
}
