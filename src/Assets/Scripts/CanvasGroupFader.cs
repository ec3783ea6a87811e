/*
 * Fades a CanvasGroup in or out over duration seconds to follow the shown flag. Setting shown only
 * records the goal, and fires showEvent or hideEvent when the group is fully hidden or fully
 * visible at that moment. Update then moves alpha by Time.deltaTime / duration per frame and fires
 * shownEvent or hiddenEvent once alpha arrives. Finish jumps straight to the end state. Awake
 * reads the initial state from blocksRaycasts, and Start snaps alpha to match it.
 */
using UnityEngine;
using UltEvents;

[RequireComponent(typeof(CanvasGroup))]
public sealed class CanvasGroupFader : MonoBehaviour
{
    private bool _shown;
    public bool shown
    {
        get { return _shown; }
        set
        {
            if (_shown == value)
            {
                return;
            }
            _shown = value;
            if (value)
            {
                // showEvent fires only when a fade-in starts from fully hidden, not when it
                // reverses a fade-out in progress.
                if (group.alpha == 0)
                {
                    showEvent.Invoke();
                }
            }
            else
            {
                if (group.alpha == 1)
                {
                    hideEvent.Invoke();
                }
            }
        }
    }
    public CanvasGroup group { get; private set; }
    public float duration;
    [SerializeField] private UltEvent shownEvent;
    [SerializeField] private UltEvent hiddenEvent;
    [SerializeField] private UltEvent showEvent;
    [SerializeField] private UltEvent hideEvent;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
        shown = group.blocksRaycasts;
    }

    private void Start()
    {
        if (shown)
        {
            group.alpha = 1;
        }
        else
        {
            group.alpha = 0;
        }
    }

    public void SetDuration(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Returns true only when it had to snap alpha, and then fires the matching completion event;
    /// returns false when the group was already at its goal.
    /// </summary>
    public bool Finish()
    {
        if (shown)
        {
            group.blocksRaycasts = true;
            if (group.alpha < 1)
            {
                group.alpha = 1;
                shownEvent.Invoke();
                return true;
            }
        }
        else
        {
            if (group.alpha > 0)
            {
                group.blocksRaycasts = false;
                group.alpha = 0;
                hiddenEvent.Invoke();
                return true;
            }
        }
        return false;
    }

    private void Update()
    {
        if (shown)
        {
            // Raycasts are blocked as soon as showing starts, but while hiding they stay blocked
            // until alpha reaches 0.
            group.blocksRaycasts = true;
            if (group.alpha < 1)
            {
                // With duration 0.5, alpha rises by 2 per second, so a full fade takes half a
                // second.
                group.alpha += Time.deltaTime / duration;
                if (group.alpha >= 1)
                {
                    group.alpha = 1;
                    shownEvent.Invoke();
                }
            }
        }
        else
        {
            if (group.alpha > 0)
            {
                group.alpha -= Time.deltaTime / duration;
                if (group.alpha <= 0)
                {
                    group.blocksRaycasts = false;
                    group.alpha = 0;
                    hiddenEvent.Invoke();
                }
            }
        }
    }
}
