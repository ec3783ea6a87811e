/*
 * Swings the door to -90 degrees on x while any Player is inside the trigger, and back to its rest
 * rotation otherwise, easing toward the target each frame.
 */
using UnityEngine;

public sealed class OpenDoorForPlayers : MonoBehaviour
{
    [SerializeField] private Transform door;
    [SerializeField] private float openStrength = 4;

    /// <summary>
    /// Counts entries minus exits. A player with several colliders counts once per collider, and
    /// the door closes only at zero.
    /// </summary>
    private int open = 0;


    private void OnTriggerEnter(Collider col)
    {
        if (col.GetComponentInParent<Entity>() is Player)
            open++;
    }


    private void OnTriggerExit(Collider col)
    {
        if (col.GetComponentInParent<Entity>() is Player)
            open--;
    }


    void Update()
    {
        Quaternion origin = Quaternion.identity;

        if (open > 0)
            origin = Quaternion.Euler(-90, 0, 0);

        door.localRotation = Quaternion.Slerp(door.localRotation, origin, Utilities.HalfTimeFactor(openStrength, Time.deltaTime));
    }
}
