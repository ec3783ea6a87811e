/*
 * Shows a quest icon lit or blacked out by progress, and gives its log text.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class QuestEntry : MonoBehaviour
{
    public Image background;
    [SerializeField] private Image icon;
    [SerializeField] private uint quest;
    [SerializeField] private string path;

    public void Refresh()
    {
        // Started quests (progress above 0) show a white icon; unstarted ones show a black
        // silhouette.
        icon.color = Savegame.self.progress[quest] > 0 ? Color.white : Color.black;
    }

    public string Text()
    {
        var progress = Savegame.self.progress[quest];
        if (progress == 0) return "???";
        // The translation is looked up under "Questlog/" plus the path, with the progress passed
        // as text, and only the part before the first semicolon is kept.
        return Translation.Text("Questlog/" + path, $"{progress}", true).Split(';')[0];
    }
}
