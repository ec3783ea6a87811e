/*
 * Shows one outfit's icon and its healing and stamina bars from `Savegame.self.outfitInfos`. An
 * outfit whose value is 0 gets a black icon and hidden bars.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class OutfitEntry : MonoBehaviour
{
    public Image selected, active, icon;

    [SerializeField] private Image[] healingBars, staminaBars;
    [SerializeField] private Sprite gray, filled;

    [SerializeField] private GameObject container;
    public string key;

    private bool inited;
    private Color iconDefaultColor;

    /// <summary>
    /// The icon's color is cached on the first refresh, so a black tint can later be undone.
    /// </summary>
    private void Init()
    {
        inited = true;
        iconDefaultColor = icon.color;
    }

    public void RefreshStars(uint index)
    {
        if (!inited) Init();

        var info = Savegame.self.outfitInfos[index];
        var enabled = info.value > 0;
        icon.color = enabled ? iconDefaultColor : Color.black;
        container.SetActive(enabled);
        if (!enabled)
        {
            return;
        }

        {
            // One less bar than the stored level is filled. For example, healing 4 fills bars 0 to
            // 2 and grays bars 3 to 9.
            var enabledBars = info.healing - 1;
            for (var i = 0; i < enabledBars; i++)
            {
                healingBars[i].sprite = filled;
            }

            // Gray bars run up to index 9, so each bar array needs at least ten images.
            for (var i = enabledBars; i < 10; i++)
            {
                healingBars[i].sprite = gray;
            }
        }

        {
            var enabledBars = info.stamina - 1;
            for (var i = 0; i < enabledBars; i++)
            {
                staminaBars[i].sprite = filled;
            }

            for (var i = enabledBars; i < 10; i++)
            {
                staminaBars[i].sprite = gray;
            }
        }
    }
}
