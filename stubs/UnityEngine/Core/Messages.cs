// Stand-in for Unity's message dispatch (Awake, Update, SendMessage ... found by name on any access level, cached per type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageSet
    {
        public MethodInfo Awake;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo FixedUpdate;
        public MethodInfo LateUpdate;
        public MethodInfo OnEnable;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
    }

    internal static class Messages
    {
        private static readonly Dictionary<Type, MessageSet> sets = new Dictionary<Type, MessageSet>();

        public static MessageSet For(Component c)
        {
            Type type = c.GetType();
            if (!sets.TryGetValue(type, out MessageSet set))
            {
                set = new MessageSet
                {
                    Awake = Find(type, "Awake"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    FixedUpdate = Find(type, "FixedUpdate"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnEnable = Find(type, "OnEnable"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy")
                };
                sets[type] = set;
            }
            return set;
        }

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> noArgCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> argCache = new Dictionary<(Type, string, Type), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            {
                if (noArgCache.TryGetValue((type, name), out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    found = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                    if (found != null)
                    {
                        break;
                    }
                }
                noArgCache[(type, name)] = found;
                return found;
            }
        }

        private static MethodInfo FindWithArg(Type type, string name, Type argType)
        {
            {
                if (argCache.TryGetValue((type, name, argType), out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && found == null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                found ??= Find(type, name);
                argCache[(type, name, argType)] = found;
                return found;
            }
        }

        public static void Call(Component c, MethodInfo m)
        {
            if (m != null)
            {
                Invoke(c, m, null);
            }
        }

        public static object Invoke(Component target, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Engine.ReportException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
            return null;
        }

        public static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed || c is Transform)
                {
                    continue;
                }
                MethodInfo m = value == null ? FindWithArg(c.GetType(), name, null) : FindWithArg(c.GetType(), name, value.GetType());
                if (m != null)
                {
                    received = true;
                    Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            return received;
        }
    }
}
