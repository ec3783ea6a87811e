/*
 * Chooses a dialog from saved state: exactly one of entries (17,1) and (17,2) gives dialog 1; both
 * give dialog 2 or 3 from progress[14].
 */
using UnityEngine;

public sealed class JobbooDialog : MonoBehaviour {
    [SerializeField] private MultiDialog dialog;

    public void Check() {
        bool essence = Savegame.self.activated.Contains(17, 1);
        bool belief = Savegame.self.activated.Contains(17, 2);

        if (essence && belief) {
            byte phase = Savegame.self.progress[14];
            // Progress below 2 counts as 2; values above 3 leave the dialog unchanged.
            if (phase < 2) phase = 2;
            if (phase == 2) dialog.SetDialog(2);
            if (phase == 3) dialog.SetDialog(3);
        }
        else if (essence || belief) {
            dialog.SetDialog(1);
        }
    }
}
