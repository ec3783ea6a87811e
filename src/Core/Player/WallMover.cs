using UnityEngine;

/// <summary>
/// A wall region of the wall riddle that carries a 2D player sliding on it (WallMoverChecker finds it by its trigger).
/// </summary>
public sealed class WallMover : MonoBehaviour
{
    /// <summary>
    /// Speed along the wall's up that a player on this wall slides towards; negative slides down.
    /// </summary>
    public float wallSpeed = -1f;
}
