/*
 * Cycles an essence object through the ordered Programme list and keeps the letter displays in
 * step with it. Next and PreviousProgram move the index with wraparound and, after switchDelay,
 * ask the essence object to change. When the object applies an essence, its applyEvent calls
 * ApplyProgram, which finds that essence's index and refreshes every display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class LetterProgramChanger : MonoBehaviour
{
    public EssenceObject essenceScript;
    [Range(0,1.5f)][SerializeField]
    private float switchDelay;
    [SerializeField]
    private int currentProgram;
    public Essence[] Programme;
    [SerializeField]
    private LetterDisplay[] letterDisplays;

    private void Start()
    {
        essenceScript.applyEvent += new System.Action(ApplyProgram);
        ApplyProgram();
    }

    public void ApplyProgram()
    {
        // The whole list is scanned, so a duplicated essence resolves to its last index; if
        // nothing matches, currentProgram keeps its old value.
        for (int i=0; i<Programme.Length; i++)
        {
            if (essenceScript.currentEssence == Programme[i])
            {
                currentProgram = i;
            }
        }
        UpdateDisplays();
    }

    public void NextProgram()
    {
        letterDisplays[currentProgram].selected = false;
        if (++currentProgram == Programme.Length)
        {
            currentProgram = 0;
        }
        StartCoroutine(ProgramChangeEnum(switchDelay));
    }

    public void PreviousProgram()
    {
        letterDisplays[currentProgram].selected = false;
        // The post-decrement tests the old value: from 0 it becomes -1, and adding a length of 4
        // wraps it to 3.
        if (currentProgram-- == 0)
        {
            currentProgram += Programme.Length;
        }

        StartCoroutine(ProgramChangeEnum(switchDelay));


    }
    private IEnumerator ProgramChangeEnum(float delay)
    {
        yield return new WaitForSeconds(delay); essenceScript.TryChangeEssence(Programme[currentProgram]);

    }

    public void UpdateDisplays()
    {
        foreach (LetterDisplay display in letterDisplays)
        {
            display.SetState();
        }
    }

}
