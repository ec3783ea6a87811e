/*
 * Shows one letter prefab at a spawn point and swaps it using an exit animation. If a letter is
 * already shown, SwapLetter sets the animator down and destroys the old instance after the out
 * clip's length. It then spawns the new letter after that same delay; otherwise it spawns at once.
 * StopAllCoroutines first cancels any pending spawn, so rapid swaps only queue the latest letter.
 */
using System.Collections;
using UnityEngine;

public sealed class LetterSwapper : MonoBehaviour
{
    [SerializeField] private GameObject[] letterPrefabs;
    [SerializeField] private TriggerWordController triggerWordController;
    [SerializeField] private Animator anim;
    [SerializeField] private GameObject letterInstance;
    [SerializeField] private AnimationClip outAnim;
    [SerializeField] private GameObject placeholder;
    [SerializeField] private Transform spawn;


    /// <summary>
    /// Length of outAnim, read at Start; it serves as both the destroy delay and the spawn delay.
    /// </summary>
    float waitTime;

    [System.Serializable]
    public enum Letter
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    private void Start()
    {
        waitTime = outAnim.length;
        if (placeholder)
        {
            placeholder.SetActive(false);
        }

    }

    public void SwapLetter(Letter let)
    {
        StopAllCoroutines();
        if(letterInstance)
        {
            RemoveLetter();
            StartCoroutine(InstantiateLetterEnum(waitTime, let));
        }
        else
        {
            InstantiateLetter(let);
        }
    }

    void RemoveLetter()
    {
        anim.SetBool("IsDown", true);
        Destroy(letterInstance, waitTime);

    }

    public void InstantiateLetter(Letter let)
    {
        anim.SetBool("IsDown", false);
        // The enum value indexes letterPrefabs, so letter D (3) spawns letterPrefabs[3] as a child
        // of spawn.
        letterInstance = Instantiate(letterPrefabs[(int)let], spawn.position, spawn.rotation, spawn.transform);
    }

    IEnumerator InstantiateLetterEnum(float time, Letter let)
    {
        yield return new WaitForSeconds(time);
        letterInstance = Instantiate(letterPrefabs[(int)let], spawn.position, spawn.rotation, spawn.transform);
        anim.SetBool("IsDown", false);
    }
}
