/*
 * Marks a respawn point. SetSavepoint stores it in the savegame and can schedule a save, and
 * spawnEvent is exposed for other code to invoke.
 */
using UltEvents;
using UnityEngine;

public sealed class CheckPoint : MonoBehaviour {
    [SerializeField]
    private Transform specificSpawnTransform;
    public UltEvent spawnEvent;
    [SerializeField]
    private bool save;

    /// <summary>
    /// Falls back to this object's own transform when no specific spawn transform is assigned.
    /// </summary>
    public Transform spawnTransform => specificSpawnTransform == null ?
        transform : specificSpawnTransform;

    private void Start() {
        Utilities.SetLayer(gameObject, "PlayerTriggerable", true);
    }

    public void SetSavepoint() {
        var currentCheckPoint = new SaveLocation(gameObject);
        // Only a changed location is stored, so re-entering the same checkpoint never schedules
        // another save.
        if(Savegame.self.location != currentCheckPoint) {
            Savegame.self.location = currentCheckPoint;
            if(save)
                PlayerInfo.ScheduleSave();
        }
    }
}
