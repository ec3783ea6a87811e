// Stand-in for UnityEngine.ScriptableObject (a data asset; CreateInstance): written from the callers in src/.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// No warning for new here; Unity logs one asking for CreateInstance.
        /// </summary>
        public ScriptableObject()
        {
            Engine.RegisterScriptableObject(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.FillSerializedDefaults(so);
            return so;
        }
    }
}
