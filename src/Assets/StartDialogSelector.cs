/*
 * Chooses dialog index 0 to 3 from two saved-progress checks: it adds 1 when the town check passes
 * and 2 when the level check passes.
 */
using UnityEngine;

public sealed class StartDialogSelector : MonoBehaviour
{
    [SerializeField] private MultiDialog dialog = null;
    public static uint context = 39;

    private bool TownStarsFound()
    {
        return Savegame.self.activated.Count(context, 0, 5u) >= 6;
    }

    private bool LevelStarsFound()
    {
        // (count + 2) / 3 rounds up. For example, a count of 4 gives 2, so levelsMax is 4 and four
        // must be found in the second range.
        var levelsGot = (Savegame.self.activated.Count(context, 0, 11u) + 2) / 3;
        if(levelsGot > 3)
            levelsGot = 3;
        var levelsMax = levelsGot * 2;

        return Savegame.self.activated.Count(context, 6, 5u + (uint) levelsMax) >= levelsMax;
    }

    public void Refresh()
    {
        var townStars = TownStarsFound();
        var levelStars = LevelStarsFound();

        dialog.SetDialog((townStars ? 1 : 0) + (levelStars ? 2 : 0));
    }
}
