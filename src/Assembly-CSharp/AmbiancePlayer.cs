/*
 * Plays an ambient clip at random intervals. A counter starting at zero grows by 5 × a random 0–2
 * factor per second, so it reaches 60 after about 12 seconds on average.
 */
using UnityEngine;

public sealed class AmbiancePlayer : MonoBehaviour
{
    [SerializeField]
    private PlayAudio audio1;
    [SerializeField]
    private float abspielWert = 60f;
    private float startWert;
    private float wertProSekunde = 5f;
    private float aktuellerWert;

    void Start()
    {
        aktuellerWert = startWert;
    }
    void Update()
    {
        if (aktuellerWert >= abspielWert)
        {
            aktuellerWert = startWert;
            audio1.PlayClipNoOverlap();
        }
        aktuellerWert += wertProSekunde * Time.deltaTime * Random.Range(0f, 2f);
    }
}
