using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses spawned copies of prefabs: Destroy puts a spawned object back (inactive), Spawn takes an inactive one before it instantiates.
/// </summary>
public static class Pool {
    private static readonly Dictionary<GameObject, List<GameObject>> instances = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, System.Action<GameObject>> returnCalls = new Dictionary<GameObject, System.Action<GameObject>>();

    /// <summary>Spawns a copy of prefab; onReturn is called when the copy is put back by Destroy.</summary>
    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, System.Action<GameObject> onReturn = null) {
        if (!instances.TryGetValue(prefab, out List<GameObject> list)) {
            list = new List<GameObject>();
            instances.Add(prefab, list);
        }

        GameObject obj = null;
        for (int index = list.Count - 1; index >= 0; index--) {
            GameObject candidate = list[index];
            if (!candidate) {
                returnCalls.Remove(candidate);
                list.RemoveAt(index);
                continue;
            }
            if (!candidate.activeSelf) {
                obj = candidate;
                break;
            }
        }

        if (obj) {
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
        }
        else {
            obj = Object.Instantiate(prefab, position, rotation);
            list.Add(obj);
        }

        returnCalls[obj] = onReturn;
        return obj;
    }

    /// <summary>Puts an object spawned by Spawn back; any other object is destroyed.</summary>
    public static void Destroy(GameObject obj) {
        if (!obj) {
            return;
        }
        if (!returnCalls.TryGetValue(obj, out System.Action<GameObject> onReturn)) {
            Object.Destroy(obj);
            return;
        }
        if (!obj.activeSelf) {
            return;
        }

        if (onReturn != null) {
            returnCalls[obj] = null;
            onReturn(obj);
        }
        obj.transform.SetParent(null);
        obj.SetActive(false);
    }
}
