/*
 * Animates one renderer by assigning a Data's materials in order, frameTime seconds apart, once or
 * repeating while loop holds. Play stops any running playback first, so one coroutine drives the
 * renderer.
 */
using System;
using System.Collections;
using UnityEngine;

// Animates a renderer by showing one material after another.
public sealed class MaterialAnimator : MonoBehaviour
{
    [Serializable]
    public sealed class Data
    {
        public Material[] materials;
        public float frameTime = 0.1f;
        public bool loop;
    }

    [SerializeField]
    private Renderer renderer;

    private Coroutine playing;

    public void Play(Data data)
    {
        if (playing != null)
        {
            StopCoroutine(playing);
        }

        playing = StartCoroutine(Playing(data));
    }

    private IEnumerator Playing(Data data)
    {
        var waiter = new WaitForSeconds(data.frameTime);

        do
        {
            foreach (Material material in data.materials)
            {
                renderer.material = material;
                yield return waiter;
            }
        }
        while (data.loop);

        // Reached only when loop is false; clears the handle so Play has nothing to stop.
        playing = null;
    }
}
