/*
 * Controls one life icon: SetExtra swaps the heart between extraHeart and the sprite it had at
 * Awake, and hides the hull image for extra lives.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform), typeof(WaveSwitcher))]
public sealed class LifeDisplay : MonoBehaviour {
    public RectTransform rect {get; private set;}
    private UnityEngine.UI.Image hull;
    [SerializeField] private UnityEngine.UI.Image heart;
    private Sprite defaultHeart;
    [SerializeField] private Sprite extraHeart;
    public WaveSwitcher switcher {get; private set;}

    private void Awake() {
        rect = GetComponent<RectTransform>();
        // hull is the Image on this object; heart is a separate assigned Image.
        hull = GetComponent<UnityEngine.UI.Image>();
        switcher = GetComponent<WaveSwitcher>();

        defaultHeart = heart.sprite;
    }

    public void SetExtra(bool extra) {
        hull.enabled = !extra;
        heart.sprite = extra ? extraHeart : defaultHeart;
    }
}
