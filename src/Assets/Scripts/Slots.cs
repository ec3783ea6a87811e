/*
 * While a Player entity stays inside the trigger, the WaveSwitcher is held open and the wheel
 * turns around its local x axis; leaving closes it again.
 */
using UnityEngine;
using Entities;

public sealed class Slots : MonoBehaviour
{
    [SerializeField]
    private WaveSwitcher button;

    [SerializeField]
    private GameObject wheel;

    [SerializeField]
    private int turnSpeed = 1;

    [SerializeField]
    private bool wheelGoesUp = true;

    private float wheelGosUpMultiplier = 1f;

    private void Awake()
    {
        if (wheelGoesUp)
        {
            // Going up turns the wheel in the negative direction; turnSpeed 1 at 60 fps rotates it
            // about -0.017 degrees per frame.
            wheelGosUpMultiplier = -1f;
        }
    }

    void OnTriggerStay(Collider col)
    {
        if (!(col.GetComponentInParent<Entity>() is Player)) return;
        button.open = true;
        wheel.transform.Rotate(Vector3.right, turnSpeed * (wheelGosUpMultiplier * Time.deltaTime));
    }

    void OnTriggerExit(Collider col)
    {
        if (!(col.GetComponentInParent<Entity>() is Player)) return;
        button.open = false;
    }
}
