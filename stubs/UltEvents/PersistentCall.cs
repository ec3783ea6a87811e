// Stand-in for UltEvents' PersistentCall (a call a scene stores: target + method name + fixed arguments): written from the callers in src/.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UltEvents
{
    [Serializable]
    public sealed class PersistentCall
    {
        private const BindingFlags MethodFlags =
            BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly UnityEngine.Object target;
        private readonly string methodName;
        private readonly object[] arguments;

        private MethodInfo resolvedMethod;
        private Type resolvedType;
        private int resolvedArgumentCount = -1;

        internal PersistentCall(UnityEngine.Object target, string methodName, object[] arguments)
        {
            if (ReferenceEquals(target, null))
                throw new ArgumentNullException(nameof(target));
            if (string.IsNullOrEmpty(methodName))
                throw new ArgumentException("A persistent call needs a method name.", nameof(methodName));
            this.target = target;
            this.methodName = methodName;
            this.arguments = arguments ?? Array.Empty<object>();
        }

        internal bool IsTargetDestroyed => target == null;

        internal void Invoke(object[] eventArguments)
        {
            if (IsTargetDestroyed)
                return;

            try
            {
                InvokeByName(eventArguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }

        private void InvokeByName(object[] eventArguments)
        {
            Type type = target.GetType();
            if (resolvedMethod == null || resolvedType != type)
            {
                Resolve(type, eventArguments);
                resolvedType = type;
            }

            object[] callArguments;
            if (arguments.Length > 0)
                callArguments = Convert(resolvedMethod.GetParameters(), arguments);
            else if (resolvedArgumentCount == 0)
                callArguments = Array.Empty<object>();
            else
                callArguments = eventArguments;

            resolvedMethod.Invoke(resolvedMethod.IsStatic ? null : target, callArguments);
        }

        private void Resolve(Type type, object[] eventArguments)
        {
            MethodInfo withEventArguments = null;
            MethodInfo withoutArguments = null;
            for (Type current = type; current != null; current = current.BaseType)
            {
                foreach (MethodInfo candidate in current.GetMethods(MethodFlags | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name != methodName || candidate.ContainsGenericParameters)
                        continue;
                    ParameterInfo[] parameters = candidate.GetParameters();
                    if (arguments.Length > 0)
                    {
                        if (parameters.Length == arguments.Length && CanConvert(parameters, arguments))
                        {
                            resolvedMethod = candidate;
                            resolvedArgumentCount = arguments.Length;
                            return;
                        }
                    }
                    else if (withEventArguments == null && eventArguments.Length > 0 && Fits(parameters, eventArguments))
                        withEventArguments = candidate;
                    else if (withoutArguments == null && parameters.Length == 0)
                        withoutArguments = candidate;
                }
            }

            if (withEventArguments != null)
            {
                resolvedMethod = withEventArguments;
                resolvedArgumentCount = eventArguments.Length;
                return;
            }
            if (withoutArguments != null)
            {
                resolvedMethod = withoutArguments;
                resolvedArgumentCount = 0;
                return;
            }
            throw new MissingMethodException(type.FullName, methodName);
        }

        private static bool Fits(ParameterInfo[] parameters, object[] values)
        {
            if (parameters.Length != values.Length)
                return false;
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!Accepts(parameters[i].ParameterType, values[i]))
                    return false;
            }
            return true;
        }

        private static bool Accepts(Type parameterType, object value)
        {
            if (value == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            return parameterType.IsInstanceOfType(value);
        }

        private static bool CanConvert(ParameterInfo[] parameters, object[] values)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                if (Accepts(parameterType, values[i]))
                    continue;
                if (!(values[i] is IConvertible) || !(parameterType.IsPrimitive || parameterType.IsEnum))
                    return false;
            }
            return true;
        }

        private static object[] Convert(ParameterInfo[] parameters, object[] values)
        {
            object[] converted = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                object value = values[i];
                if (Accepts(parameterType, value))
                    converted[i] = value;
                else if (parameterType.IsEnum)
                    converted[i] = Enum.ToObject(parameterType, value);
                else
                    converted[i] = System.Convert.ChangeType(value, parameterType);
            }
            return converted;
        }
    }
}
