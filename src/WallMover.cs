using UnityEngine;

public class WallMoverChecker : MonoBehaviour
{
    [SerializeField]
    private Player2D player;

    //checks whether it has entered the wall and according to that
    //sets the wall mover instance
    private void OnTriggerEnter(Collider col)
    {
        var wallMover = col.GetComponent<WallMover>();
        if (wallMover)
        {
            // The most recently entered WallMover replaces any earlier one.
            player.wallMover = wallMover;
        }
    }

    //checks whether the wall was left and sets reference to null
    private void OnTriggerExit(Collider col)
    {
        // Clears only when the wall being left is the current one. Leaving an older wall after
        // entering a newer one keeps the newer reference.
        if (col.GetComponent<WallMover>() == player.wallMover)
        {
            player.wallMover = null;
        }
    }
}
