/*
 * Asset holding the idle, run and jump materials that Player2D swaps between.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Character/Player 2D Materials")]
public sealed class Player2DMaterials : ScriptableObject
{
    public Material idle;
    public Material run;
    public Material jump;
}
