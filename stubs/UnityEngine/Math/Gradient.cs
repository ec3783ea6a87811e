// Stand-in for UnityEngine's Gradient (a color ramp a scene assigns; src/ only passes it along): written from the callers in src/.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
    }
}
