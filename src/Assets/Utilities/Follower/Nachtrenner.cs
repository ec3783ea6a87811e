using UnityEngine;

/// <summary>
/// Marks the night racer of the race, whom FollowNachtrenner follows.
/// </summary>
public sealed class Nachtrenner : MonoBehaviour
{
}
