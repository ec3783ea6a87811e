// Stand-in for UnityEngine.InputSystem's InputValue (the value an action message carries): written from the callers in src/.
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// isPressed compares against a fixed 0.5 here, where Unity reads the press point from the
    /// input settings, which default to 0.5.
    /// </summary>
    public class InputValue
    {
        private const float PressPoint = 0.5f;

        private readonly object value;

        public InputValue(object value)
        {
            this.value = value;
        }

        public bool isPressed
        {
            get
            {
                switch (value)
                {
                    case null:
                        return false;
                    case bool b:
                        return b;
                    case Vector2 v2:
                        return v2.magnitude >= PressPoint;
                    case Vector3 v3:
                        return v3.magnitude >= PressPoint;
                    case IConvertible c:
                        return Convert.ToSingle(c) >= PressPoint;
                    default:
                        return false;
                }
            }
        }

        public TValue Get<TValue>() where TValue : struct
        {
            if (value == null)
            {
                return default;
            }
            if (value is TValue same)
            {
                return same;
            }
            if (typeof(TValue).IsPrimitive && value is IConvertible)
            {
                return (TValue)Convert.ChangeType(value, typeof(TValue));
            }
            throw new InvalidOperationException("Cannot read value of type " + typeof(TValue).Name + " from a value of type " + value.GetType().Name);
        }
    }
}
