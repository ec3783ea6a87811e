// The host's entry into the stand-in engine (not Unity API): reset, step frames, register scenes, set serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime { get; set; } = 1f / 60f;

        public static bool QuitRequested => Engine.quitRequested;

        public static IReadOnlyList<Exception> Exceptions => Engine.exceptions;

        public static void Reset()
        {
            Engine.Reset();
            SceneRegistry.Reset();
            SceneManager.ResetEvents();
            Resources.Reset();
            FrameTime = 1f / 60f;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame(FrameTime);
            }
        }

        public static int RunUntilQuit(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !Engine.quitRequested)
            {
                Engine.RunFrame(FrameTime);
                frames++;
            }
            return frames;
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            SceneRegistry.Register(name, buildIndex, build);
        }

        public static void Build(Action build)
        {
            Engine.RunDeferred(build);
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        /// <summary>Hands an asset to Resources.Load under its path, as the project's Resources folder holds it; looked up before the disk.</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources.HandIn(path, asset);
        }

        public static T Set<T>(T target, string fieldName, object value)
        {
            object current = target;
            string[] path = fieldName.Split('.');
            SetPath(current, path, 0, value);
            return target;
        }

        private static object SetPath(object target, string[] path, int index, object value)
        {
            FieldInfo field = FindField(target.GetType(), path[index]);
            if (field == null)
            {
                throw new ArgumentException("No field '" + path[index] + "' on " + target.GetType().FullName);
            }
            if (index == path.Length - 1)
            {
                field.SetValue(target, Convert(value, field.FieldType));
                return target;
            }
            object inner = field.GetValue(target);
            if (inner == null)
            {
                inner = Activator.CreateInstance(field.FieldType, true);
            }
            inner = SetPath(inner, path, index + 1, value);
            field.SetValue(target, inner);
            return target;
        }

        private static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags) ?? t.GetField("<" + name + ">k__BackingField", flags);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (type.IsArray && value is IEnumerable items)
            {
                List<object> list = new List<object>();
                foreach (object item in items)
                {
                    list.Add(item);
                }
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(Convert(list[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable elements)
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type elementType = type.GetGenericArguments()[0];
                foreach (object item in elements)
                {
                    list.Add(Convert(item, elementType));
                }
                return list;
            }
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            if (value is Component c && typeof(Component).IsAssignableFrom(type))
            {
                return c.GetComponent(type);
            }
            if (value is Component owner && type == typeof(GameObject))
            {
                return owner.gameObject;
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
