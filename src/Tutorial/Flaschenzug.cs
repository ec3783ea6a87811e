/*
 * Tracks which side is down by comparing the essences on two EssenceObjects, weighted by their
 * index in the weights array. Awake subscribes to both objects and sets the starting side. Each
 * later essence change flips the side only when the other side becomes strictly heavier, firing
 * the matching event.
 */
using System;
using UltEvents;
using UnityEngine;

public sealed class Flaschenzug : MonoBehaviour
{
    [SerializeField]
    private Essence[] weights;

    [SerializeField] private EssenceObject left;
    [SerializeField] private EssenceObject right;
    [SerializeField] private UltEvent onLeftDown;
    [SerializeField] private UltEvent onRightDown;
    [SerializeField] private GameObject glow;
    [SerializeField] private GameObject teppich;
    [SerializeField] private GameObject Vorhang;
    [SerializeField] private GameObject Cycler1;
    [SerializeField] private Animator cycleSphere2Anim;
    [SerializeField] private UltEvent onFinish;

    private State down;

    private void Awake()
    {
        left.applyEvent += OnEssenceChanged;
        right.applyEvent += OnEssenceChanged;

        // A tie at start counts as Right down, since only a strictly heavier left picks Left.
        down = WeightOf(left) > WeightOf(right) ? State.Left : State.Right;
    }

    private int WeightOf(EssenceObject e)
    {
        // An essence missing from weights yields -1, lighter than every listed one.
        return Array.FindIndex(weights, essence => essence == e.currentEssence);
    }

    private void OnEssenceChanged()
    {
        var leftWeight = WeightOf(left);
        var rightWeight = WeightOf(right);
        // Ties never flip the state, so an event fires only on a change of side; e.g. left 2
        // against right 1 with Right down fires onLeftDown once.
        switch (down)
        {
            case State.Left:
                if (leftWeight < rightWeight)
                {
                    down = State.Right;
                    
                    onRightDown.Invoke();
                }
                break;
            case State.Right:
                if (leftWeight > rightWeight)
                {
                    down = State.Left;
                    
                    onLeftDown.Invoke();
                }
                break;
        }
    }

    private enum State
    {
        Left,
        Right
    }
}
