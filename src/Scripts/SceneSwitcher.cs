/*
 * Offers two ways to load the scene at build index 2, both first storing location in the savegame,
 * scheduling a save and finishing pixel mode. One does this immediately; the other waits for a
 * PlayerInfo fade.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public sealed class DirectSceneSwitcher : MonoBehaviour
{
    [SerializeField] private SaveLocation location;
    public void Switch()
    {
        Savegame.self.location = location;
        PlayerInfo.ScheduleSave();
        PlayerInfo.FinishPixelmode();
        SceneManager.LoadScene(2);
    }
}

public sealed class SceneSwitcher : ManualAction
{
    [SerializeField] private SaveLocation location;

    /// <summary>
    /// Both the manual action trigger and Switch run the load as the fade's callback.
    /// </summary>
    protected override sealed void Trigger(Player player) => PlayerInfo.Fade(TriggerLoadScene);

    private void TriggerLoadScene()
    {
        Savegame.self.location = location;
        PlayerInfo.ScheduleSave();
        PlayerInfo.FinishPixelmode();
        SceneManager.LoadScene(2);
    }

    public void Switch() => PlayerInfo.Fade(TriggerLoadScene);
}
