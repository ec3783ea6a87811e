/*
 * Shows one letter of a program selector by matching its material and animator flags to the linked
 * changer's state. The letter counts as Selected when the changer's essence object currently holds
 * the essence at this letter's slot in Programme, and as Unlocked otherwise. SetState runs on
 * Start and again whenever the changer refreshes its displays; UpdateSprite maps the resulting
 * state to visuals.
 */
using UnityEngine;

public sealed class LetterDisplay : MonoBehaviour
{
    [SerializeField]
    private LetterProgramChanger changer;

    [SerializeField]
    private LetterSwapper.Letter letter;

    private enum State
    {
        Locked,
        Unlocked,
        Selected
    };
    public bool selected = false;
    private State state;

    [SerializeField]
    private Sprite lockedSprite;
    [SerializeField]
    private Sprite unlockedSprite;
    [SerializeField]
    private Sprite selectedSprite;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private Material defaultMaterial;
    [SerializeField]
    private Material selectedMaterial;

    private void Start()
    {
        SetState();
    }

    public void SetState()
    {
        // The letter's enum value doubles as the index into Programme, so letter C (2) compares
        // against Programme[2]; Programme needs an entry for every letter used.
        if (changer.essenceScript.currentEssence != changer.Programme[(int)letter])
        {
            state = State.Unlocked;
        }
        else
        {
            state= State.Selected;
        }
        UpdateSprite();

    }

    public void UpdateSprite()
    {
        // Every case writes both animator bools, so no flag from the previous state is left set.
        switch (state)
        {
            case State.Locked:
                GetComponent<SpriteRenderer>().material = defaultMaterial;
                anim.SetBool("isSelected", false);
                anim.SetBool("isLocked", true);

                break;
            case State.Unlocked:
                GetComponent<SpriteRenderer>().material = defaultMaterial;
                anim.SetBool("isSelected", false);
                anim.SetBool("isLocked", false);
                break;
            case State.Selected:
                GetComponent<SpriteRenderer>().material = selectedMaterial;
                anim.SetBool("isSelected", true);
                anim.SetBool("isLocked", false);
                break;
            default:
                break;
        }
    }
}
