/*
 * Offsets the attached AudioSource's pitch once in Awake by a random amount within plus or minus
 * pitchRange, so a pitch of 1 lands between 0.9 and 1.1.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public sealed class PitchRandomizer : MonoBehaviour
{
    [SerializeField] private float pitchRange = 0.1f;

    void Awake()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.pitch += Random.Range(-pitchRange, pitchRange);
    }
}
