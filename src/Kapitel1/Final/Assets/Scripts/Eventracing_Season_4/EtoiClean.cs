using UnityEngine;

// The cleaning furry: goes to its cleaning place (homePosition), faces the dirt and cleans until the area lets it go.
public sealed class EtoiClean : EtoiStates
{
    public sealed override void EnterState(EtoiStateManager etoi)
    {
        etoi.cleaner = true;
        etoi.follower = false;
    }

    public sealed override void UpdateState(EtoiStateManager etoi, Player player)
    {
        Vector3 distanceVector = etoi.homePosition - player.transform.position;
        float distance = distanceVector.magnitude;

        if (distance >= 0.1f)
        {
            SetMovement(player, distanceVector, 0.5f, distance);
            return;
        }

        if (!etoi.particle[0].isPlaying)
        {
            player.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(etoi.dirtCenter - player.transform.position, Vector3.up));
            etoi.particle[0].Play();
        }
    }
}
