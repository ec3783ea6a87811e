/*
 * Holds a ball's kind, its shooter and the power-bar state of its throw, which
 * BasketballCompetitor reads when the ball enters a stand.
 */
using UnityEngine;

public sealed class BallInfo : MonoBehaviour
{
    [System.Serializable]
    public enum BallKind
    {
        Default,
        Heart,
        Toilet
    }
    
    public BallKind ballKind;
    public Player shooter { get; set; }
    public PowerBar.State state { get; set; }
}
