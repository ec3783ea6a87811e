using System.Collections;
using UnityEngine;

/// <summary>
/// Controls move input called by a player during a fixed update.
/// </summary>
public abstract class Controller : MonoBehaviour
{
    [SerializeField] protected Controller nextInput = null;

    private IEnumerator Start()
    {
        // Wait for everything loaded first.
        yield return null;
    }

    /// <summary>
    /// Called from a player, during a fixed update.
    /// </summary>
    public void UpdatePlayer(Player player)
    {
        // A disabled controller hands the update down the chain. nextInput must be set on any
        // controller that can be disabled.
        if (enabled)
        {
            OnPlayerUpdate(player);
        }
        else
        {
            nextInput.UpdatePlayer(player);
        }
    }

    /// <summary>
    /// Called after data of a player is refreshed.
    /// </summary>
    public virtual void RefreshPlayer(Player player) { }

    protected abstract void OnPlayerUpdate(Player player);
}
