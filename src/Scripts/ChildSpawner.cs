using UnityEngine;

public sealed class ChildSpawner : MonoBehaviour
{
    // Spawns "spawnObject" if the parent has no child.
    [SerializeField] GameObject spawnObject;

    private void Update()
    {
        // This is checked every frame, so a new instance appears on the frame after the last child
        // is gone.
        if (transform.childCount == 0)
        {
            Instantiate(spawnObject, transform);
        }
    }
}
