// Stand-in for UnityEngine's physics enums (ForceMode, RigidbodyConstraints, QueryTriggerInteraction): written from the callers in src/.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezeRotationX = 16,
        FreezeRotation = 112
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
