/*
 * Shows a number on a row of EssenceObject digits, least significant digit first, in base
 * essences.Length. Each digit shows the essence at its value's index in essences.
 */
using UnityEngine;
using System;

public sealed class EssenceScoreboard : MonoBehaviour
{
    [SerializeField] private Essence[] essences = null;
    [SerializeField] private EssenceObject[] digits = null;

    private void Start()
    {
        number = 0;
    }

    public uint number
    {
        get
        {
            // Reads digits until the first inactive one. For example, with ten essences and digits
            // at indices 3 and 2, i = 3 + 2*10 = 23.
            int i = 0, k = 1;
            foreach (EssenceObject digit in digits)
            {
                if (!digit.gameObject.activeSelf) break;
                i += Array.FindIndex(essences, (essence) => essence == digit.currentEssence) * k;
                k *= essences.Length;
            }
            return (uint)i;
        }
        set
        {
            // Above 999999, every digit shows essences[9], so at least ten essences are expected.
            if (value > 999999)
            {
                foreach (var d in digits)
                {
                    d.gameObject.SetActive(true);
                    d.TryChangeEssence(essences[9], false);
                }
            }
            else if (value == 0)
            {
                // Zero is shown as a single digit holding essences[0].
                foreach (var d in digits) d.gameObject.SetActive(false);
                digits[0].gameObject.SetActive(true);
                digits[0].TryChangeEssence(essences[0], false);
            }
            else
            {
                foreach (var d in digits)
                {
                    // Digits past the highest one in use are hidden. For example, 42 in base ten
                    // gives the first digit essences[2] and the second essences[4], and hides the
                    // rest.
                    if (value > 0)
                    {
                        int k = (int)(value % (uint)essences.Length);
                        d.gameObject.SetActive(true);
                        d.TryChangeEssence(essences[k], false);
                        value /= (uint)essences.Length;
                    }
                    else
                    {
                        d.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void IncreaseRandom(int min, int max, int mul)
    {
        number += (uint)(UnityEngine.Random.Range(min, max) * mul);
    }

    public void Reset()
    {
        number = 0;
    }
}
