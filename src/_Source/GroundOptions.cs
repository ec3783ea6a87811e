using UnityEngine;

/// <summary>
/// How a ground behaves for those who stand on it.
/// </summary>
[CreateAssetMenu(menuName = "Settings/Ground Options")]
public sealed class GroundOptions : ScriptableObject
{
    public enum Type
    {
        Default,
        Sink,
        Swim,
        Damage,
        Climb
    }

    public enum GroundType
    {
        Default,
        Soil,
        Mud,
        Water,
        Ladder
    }

    /// <summary>
    /// A new asset starts as Default for both enums, since Default is value 0.
    /// </summary>
    public Type type;
    public GroundType groundType;

    /// <summary>Factor on the move speed.</summary>
    public float speed = 1f;
    /// <summary>Strength with which the movement is pulled to the wanted movement.</summary>
    public float friction = 8f;
    /// <summary>Factor on the jump height.</summary>
    public float jumpHeight = 1f;
    /// <summary>Standing on it turns off gravity.</summary>
    public bool grip;
    /// <summary>The up axis follows the ground's normal.</summary>
    public bool magnet;
    /// <summary>The ground carries along its movement points.</summary>
    public bool move;
}
