/*
 * Moves a mole sprite between up and down, and moves the mole itself while it is hidden. Update
 * slides the sprite's offset from 0 (up) to 1 (down by downOffset) over duration seconds and sets
 * state to Up or Down once an end is reached. Disappear makes it sink and stores the position to
 * move to; Appear starts a coroutine that waits until the mole is fully down, moves it there and
 * lets it rise. Any earlier Appear coroutine is stopped first so two cannot run together.
 */
using System.Collections;
using UnityEngine;
public sealed class Mole : MonoBehaviour
{
    CurrentState state;
    enum CurrentState
    {
        Up,
        Down,
        Moving
    }
    [SerializeField]
    GameObject sprite;
    [SerializeField]
    float duration = 1f;
    [SerializeField]
    float downOffset = 1f;
    Vector3 newPos;
    float offset;
    bool there = true;
    Coroutine appearing;
    public void Disappear(Transform transform)
    {
        state = CurrentState.Moving;
        if (appearing is not null)
        {
            StopCoroutine(appearing);
            appearing = null;
        }
        there = false;
        newPos = transform.position;
    }
    public void Appear()
    {
        state = CurrentState.Moving;
        if (appearing is not null)
        {
            StopCoroutine(appearing);
            appearing = null;
        }
        appearing = StartCoroutine(Appearing(transform));
    }
    /// <summary>
    /// Keeps there false each frame until Update reports Down, then jumps to the stored position
    /// and sets there so Update raises the sprite again.
    /// </summary>
    IEnumerator Appearing(Transform transform)
    {
        while (state != CurrentState.Down)
        {
            there = false;
            yield return null;
        }
        transform.position = newPos;
        there = true;
    }
    void Update()
    {
        if (there)
        {
            if (offset > 0)
            {
                offset -= Time.deltaTime / duration;
            }
            else
            {
                offset = 0;
                state = CurrentState.Up;
            }
        }
        else
        {
            if (offset < 1)
            {
                offset += Time.deltaTime / duration;
            }
            else
            {
                offset = 1;
                state = CurrentState.Down;
            }
        }
        // With duration 1 and downOffset 1, the sprite needs one second to sink and sits 0.5 units
        // down halfway.
        sprite.transform.localPosition = offset * downOffset * Vector3.down;
    }
    }
