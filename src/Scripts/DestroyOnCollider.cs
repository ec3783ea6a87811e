/*
 * Destroys any colliding object whose name exactly equals one of the strings in objs. An empty
 * array destroys nothing.
 */
using UnityEngine;

public sealed class DestroyOnCollider : MonoBehaviour
{
    [SerializeField] private string[] objs;
    private void OnCollisionEnter(Collision col)
    {
        foreach (string item in objs)
        {
            if (col.gameObject.name == item)
            {
                Destroy(col.gameObject);
            }
        }
    }
}
