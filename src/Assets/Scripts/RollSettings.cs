/*
 * Settings asset holding tuning values for rolling movement: normal and boosted speed, jump height
 * and speed, tilt limits, motor strength and grinding. It can be created from the
 * Settings/RollSettings asset menu. The nested serializable structs group related values in the
 * inspector, and one asset can be shared by every object that references it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/RollSettings")]
public sealed class RollSettings : ScriptableObject
{
    [System.Serializable]
    public struct GrindSettings
    {
        public float minimalSpeed;
        public float speedFactor;
        public float jumpAccelerateSpeed;
        public float attackAccelerateSpeed;
        public float maximalSpeed;
        public float speedInfluence;
        public float inputInfluence;
        public float defaultSquish;
        public float attackSquish;
        public float maxRailDistance;
        public float defaultRotationSpeed;
        public float attackRotationSpeed;
    }

    [System.Serializable]
    public struct TiltSettings
    {
        public float strength;
        public float maxAngle;
        public float maxSpeed;
        public float stunt;
    }

    public PlayerUtilities.Speed speed;
    public PlayerUtilities.Speed boostSpeed;
    public float jumpHeight;

    /// <summary>
    /// New assets start with a jump speed of 4.
    /// </summary>
    public float jumpSpeed = 4;

    public TiltSettings tilt;

    public float motorStrength;

    public GrindSettings grind;
}
