/*
 * Makes two characters exchange speech bubbles when they stand close. Update runs a timed state
 * machine. Idle (Something, the default) waits waitTime and then checks the distance; Speak1 shows
 * the first bubble for its speakTime, Speak2 the second, and Stay waits stayTime before returning
 * to idle. Start parents each bubble to its player so it follows.
 */
using System;
using UnityEngine;

public sealed class SpeakWithSomeone : MonoBehaviour
{
    [SerializeField]
    private float distance = 2f;
    [SerializeField]
    private float stayTime = 2f;
    [SerializeField]
    private float waitTime = 4f;

    [SerializeField]
    private Options options1;
    [SerializeField]
    private Options options2;

    private float time;
    private State state;

    void Start()
    {
        options1.speech.enabled = false;
        options1.speech.transform.parent = options1.player.transform;
        options2.speech.enabled = false;
        options2.speech.transform.parent = options2.player.transform;
        // Starting at waitTime lets the first distance check happen on the first frame.
        time = waitTime;
    }

    void Update()
    {
        time += Time.deltaTime;
        switch (state)
        {
            case State.Speak1:
                if (time > options1.speakTime)
                {
                    state = State.Speak2;
                    time = 0f;
                    options1.speech.enabled = false;
                    options2.speech.enabled = true;
                }
                break;

            case State.Speak2:
                if (time > options2.speakTime)
                {
                    state = State.Stay;
                    time = 0f;
                    options2.speech.enabled = false;
                }
                break;

            case State.Stay:
                if (time > stayTime)
                {
                    time = 0f;
                    state = State.Something;
                }
                break;

            default:
                // The timer keeps running while the players are apart, so once waitTime has passed
                // the conversation starts as soon as they come within distance.
                if (time > waitTime)
                {
                    float magnitude = (options1.player.transform.position - options2.player.transform.position).magnitude;
                    if (magnitude < distance)
                    {
                        time = 0f;
                        state = State.Speak1;
                        options1.speech.enabled = true;
                    }
                }
                break;
        }
    }

    [Serializable]
    public struct Options
    {
        public RouteInput player;
        public Speech speech;
        public float speakTime;
    }

    private enum State
    {
        Something,
        Speak1,
        Speak2,
        Stay
    }
}
