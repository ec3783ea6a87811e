/*
 * Asset holding an array of Essence references.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/WordVariable")]
public class WordVariable : ScriptableObject
{
    public Essence[] essences;
}
