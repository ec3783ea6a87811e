/*
 * Picks among soundCount sounds by index and plays them on an AudioSource from a parent.
 * Subclasses supply the count and load the chosen sound in RefreshSound.
 */
using UnityEngine;
using UnityEngine.Audio;

public abstract class RandomSoundPlayer : MonoBehaviour
{
    protected AudioSource audioSource { get; private set; }
    protected uint currentSound { get; private set; }

    [SerializeField] private bool forcePlay = false;

    protected abstract int soundCount { get; }

    protected abstract void RefreshSound();

    private void Awake()
    {
        // With no sounds, the source isn't looked up and no sound is chosen.
        if (soundCount == 0) return;

        audioSource = GetComponentInParent<AudioSource>();
        RandomizeSound();
    }

    public void RandomizeSound()
    {
        currentSound = (uint)Random.Range(0, soundCount);
        RefreshSound();
    }

    private void PlaySource()
    {
        // Unless forcePlay is set, a call while the source is playing is ignored.
        if (!forcePlay && audioSource.isPlaying) return;
        RefreshSound();
        audioSource.Play();
    }

    public void Play()
    {
        if (soundCount > 1)
        {
            // Draws from every index but the current one: with 3 sounds and current 1, temp 0
            // stays 0 and temp 1 becomes 2.
            uint temp = (uint)Random.Range(0, soundCount - 1);
            if (temp >= currentSound) temp++;
            currentSound = temp;
        }
        PlaySource();
    }

    public void PlayRandom()
    {
        currentSound = (uint)Random.Range(0, soundCount);        
        PlaySource();
    }

    public void PlayNext()
    {
        // Steps to the next index and wraps to 0 after the last one.
        var index = ++currentSound;
        if (index == soundCount) currentSound = 0;
        PlaySource();
    }
}
