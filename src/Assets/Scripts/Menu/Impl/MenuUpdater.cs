/*
 * Receives Input System messages and routes each one to AbstractMenu.current, playing a feedback
 * sound when the menu reports success. Every handler does nothing while `disable` is set or no
 * menu is open, except that a submit press is always passed to DialogManager first. Held
 * directions repeat through a coroutine that uses real-time waits, so repeats keep working while
 * game time is paused. Start and Cancel act on release; Start only closes menus after a press was
 * seen first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(AudioSource))]
public sealed class MenuUpdater : MonoBehaviour
{
    public static MenuUpdater self { get; private set; }

    private void Awake()
    {
        // The last instance to wake becomes the globally reachable one.
        self = this;
        audioSource = GetComponent<AudioSource>();
    }

    public bool disable { get; set; }

    [SerializeField] public AudioClips audioClips;
    [System.Serializable] public struct AudioClips
    {
        public AudioClip horizontal, vertical, tab, submit, wrong, open, close;
    }

    /// <summary>
    /// The first value is the wait before a held direction starts repeating; the second is the gap
    /// between repeats.
    /// </summary>
    [SerializeField] private float keyRepeatDelay = 1.0f, keyRepaeatWait = 0.25f;

    private AudioSource audioSource;

    public void Play(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }

    private bool pressedStart;
    public void OnStart(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        if (value.isPressed)
        {
            // A press only arms the close, and the release that follows does the closing. The flag
            // stays armed until a close happens.
            pressedStart = true;
            return;
        }

        if (!current.isCloseable) return;
        // The full menu stack is only closed when a player exists.
        if (PlayerInfo.GetPlayer() != null && pressedStart)
        {
            pressedStart = false;
            current.CloseAll();
            return;
        }
    }

    public void OnCancel(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        // Cancel acts on release, not on press.
        if (value.isPressed) return;

        // A closeable menu closes only itself; otherwise Close is called.
        if (current.isCloseable)
        {
            current.CloseSingle();
        }
        else
        {
            current.Close();
        }
    }

    public void OnExitPad(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        if (!value.isPressed) return;

        if (current.exitPad)
        {
            current.CloseAll();
        }
    }

    /// <summary>
    /// The move sound plays only when the menu accepted the move, so pressing against an edge is
    /// silent.
    /// </summary>
    private void MenuUp() { if (AbstractMenu.current.Up()) Play(audioClips.vertical); }
    private void MenuDown() { if (AbstractMenu.current.Down()) Play(audioClips.vertical); }
    private void MenuLeft() { if (AbstractMenu.current.Left()) Play(audioClips.horizontal); }
    private void MenuRight() { if (AbstractMenu.current.Right()) Play(audioClips.horizontal); }

    private void PressDirectional(Utilities.Call direction, bool isPressed)
    {
        if (disable) return;
        if (!AbstractMenu.current) return;

        // Any earlier repeat is stopped first, so only one direction repeats at a time. A release
        // of any direction also stops whichever repeat is running.
        if (pressingDirectional != null) StopCoroutine(pressingDirectional);
        pressingDirectional = isPressed ? StartCoroutine(PressingDirectional(direction)) : null;
    }

    private Coroutine pressingDirectional;
    private IEnumerator PressingDirectional(Utilities.Call direction)
    {
        // The first step fires at once, then again after the delay, then at every repeat interval
        // until the coroutine is stopped.
        direction();
        yield return new WaitForSecondsRealtime(keyRepeatDelay);
        var waiter = new WaitForSecondsRealtime(keyRepaeatWait);
        while (true)
        {
            direction();
            yield return waiter;
        }
    }

    public void OnUp(InputValue value)
    {
        PressDirectional(MenuUp, value.isPressed);
    }
    public void OnDown(InputValue value)
    {
        PressDirectional(MenuDown, value.isPressed);
    }
    public void OnLeft(InputValue value)
    {
        PressDirectional(MenuLeft, value.isPressed);
    }
    public void OnRight(InputValue value)
    {
        PressDirectional(MenuRight, value.isPressed);
    }

    public void OnTabLeft(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        if (!value.isPressed) return;

        if (current.TabLeft()) Play(audioClips.tab);
    }

    public void OnTabRight(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        if (!value.isPressed) return;

        if (current.TabRight()) Play(audioClips.tab);
    }

    public void OnSubmit(InputValue value)
    {
        // Dialogs get submit presses before the disable and menu checks, so they advance even when
        // no menu is open.
        if (value.isPressed)
            DialogManager.OnSubmit();

        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        if (!value.isPressed) return;

        // Confirm's result picks the sound: submit on success, wrong on refusal.
        if (current.Confirm())
        {
            Play(audioClips.submit);
        }
        else
        {
            Play(audioClips.wrong);
        }
    }

    public void OnDraw(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        // Draw press and release map to Press and Release, which MapMenu uses for grabbing.
        if (value.isPressed)
        {
            current.Press();
        }
        else
        {
            current.Release();
        }
    }

    public void OnMouse(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        current.Mouse(value.Get<Vector2>());
    }
    public void OnZoom(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        current.Zoom(value.Get<float>());
    }
    public void OnMove(InputValue value)
    {
        if (disable) return;
        var current = AbstractMenu.current;
        if (!current) return;

        current.Move(value.Get<Vector2>());
    }
}
