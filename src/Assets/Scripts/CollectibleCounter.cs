/*
 * Shows how many entries of one activation context are saved, as "count/max" when max is positive,
 * otherwise the count alone, refreshing each time it is enabled.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public sealed class CollectibleCounter : MonoBehaviour
{
    TextMeshProUGUI text;
    [SerializeField] uint context;
    [SerializeField] uint max;

    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        var stat = Savegame.self.activated.Count(context);
        text.text = max > 0 ? string.Format("{0}/{1}", stat, max) : string.Format("{0}", stat);
    }
}
