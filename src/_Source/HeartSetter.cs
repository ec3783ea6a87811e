using UnityEngine;

/// <summary>
/// Interface for heart containers and extra hearts without health bars or UI.
/// </summary>
public sealed class HeartSetter : MonoBehaviour
{
    [SerializeField] private byte maxLives = 10;

    /// <summary>
    /// Are extra hearts full.
    /// </summary>
    public bool extraHeartsFull => Savegame.self.extraLifeCount + Savegame.self.heartContainerCount >= maxLives;

    /// <summary>
    /// Try to increase extra life counter.
    /// </summary>
    public void IncreaseExtraHearts()
    {
        if (extraHeartsFull)
            return;

        Savegame.self.extraLifeCount++;

        PlayerInfo.RefreshLives();
    }

    /// <summary>
    /// Are heart containers full.
    /// </summary>
    public bool heartContainersFull => Savegame.self.heartContainerCount >= maxLives;

    /// <summary>
    /// Try to increase heart container counter.
    /// </summary>
    public void IncreaseHeartContainers()
    {
        if (heartContainersFull)
            return;
        Savegame.self.heartContainerCount++;

        // After a new container is added, extra hearts are trimmed so the sum stays at maxLives.
        // For example, with a cap of 10, 7 containers and 3 extras become 8 containers and 2
        // extras.
        if (Savegame.self.extraLifeCount + Savegame.self.heartContainerCount >= maxLives)
        {
            Savegame.self.extraLifeCount = (byte)(maxLives - Savegame.self.heartContainerCount);
        }
        PlayerInfo.RefreshLives();
    }
}
