/*
 * Picks a random text key at start and again each time the speech becomes shown. updated limits
 * this to one pick per showing and is cleared when the speech hides. textKeys needs at least one
 * entry.
 */
using UnityEngine;

public sealed class RandomSpeech : MonoBehaviour
{
    [SerializeField] private Speech speech;
    [SerializeField] private string[] textKeys;

    private bool updated;
    
    private void Start()
    {
        speech.RefreshKey(textKeys[Random.Range(0, textKeys.Length)]);
    }

    private void Update()
    {
        if (!speech.shown && !updated)
            return;

        if (!speech.shown && updated)
        {
            updated = false;
            return;
        }
        
        if (speech.shown && !updated)
        {
            speech.RefreshKey(textKeys[Random.Range(0, textKeys.Length)]);
            updated = true;
        }
    }
}
