using UnityEngine;

namespace MapMinimap
{
    // Shows and hides the map's canvas; instantly where the game is paused (the fader runs on scaled time).
    public sealed class MapUI : MonoBehaviour
    {
        [SerializeField] private CanvasGroupFader fader;

        public void Show(bool instant)
        {
            SetShown(true, instant);
        }

        public void Hide(bool instant)
        {
            SetShown(false, instant);
        }

        private void SetShown(bool shown, bool instant)
        {
            fader.shown = shown;
            if (instant)
            {
                fader.Finish();
            }
        }
    }
}
