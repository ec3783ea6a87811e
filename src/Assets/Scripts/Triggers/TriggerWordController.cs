/*
 * Checks the screens' essences against each trigger word whenever any screen applies an essence.
 * On a full match it sends that word's event and onCorrectInput.
 */
using UnityEngine;
using UnityEngine.Events;

public sealed class TriggerWordController : MonoBehaviour
{
    [SerializeField] EssenceObject[] tvScreens = null;
    [SerializeField] TriggerWordVarialbe[] triggerWords = null;
    [SerializeField] WordVariable defaultWord = null;
    [SerializeField] Message onCorrectInput = null;

    /// <summary>
    /// Subscribed in Awake, before Start applies the default word.
    /// </summary>
    void Awake() {
        foreach (EssenceObject tvScreen in tvScreens) {
            tvScreen.applyEvent += CheckTriggerWord;
        }
    }

    private void Start() {
        if (defaultWord) {
            SetDefaultWord(defaultWord);
        }
    }

    public void CheckTriggerWord() {
        foreach (TriggerWordVarialbe triggerWord in triggerWords)
        {
            bool trigger = true;
            // Compares position by position: a two-essence word matches on the first two screens,
            // whatever the other screens show.
            for (int i = 0; i < triggerWord.essences.Length; i++)
            {
                if (triggerWord.essences[i] != tvScreens[i].currentEssence)
                {
                    trigger = false;
                }
            }

            // Several words can match at once, and each match sends onCorrectInput.
            if (trigger)
            {
                triggerWord.gameEvent.Send();
                onCorrectInput.Send();
            }
        }
    }

    public void SetDefaultWord(WordVariable word) {
        for (int i = 0; i < word.essences.Length; i++) {
            tvScreens[i].GetComponent<EssenceObject>().TryChangeEssence(word.essences[i]);
        }
    }
}
