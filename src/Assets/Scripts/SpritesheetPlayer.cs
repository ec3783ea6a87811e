/*
 * Swaps the renderer to a spritesheet material for a while and fires the onTimer events evenly
 * across each loop.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpritesheetPlayer : MonoBehaviour
{
    private Renderer renderer;
    private Material original;
    [SerializeField]
    private Material material;
    [SerializeField]
    private UltEvent[] onTimer;

    private bool playingSpritesheet;

    public void Awake()
    {
        renderer = GetComponent<Renderer>();
        original = renderer.material;
    }

    public void PlaySpritesheet()
    {
        StartCoroutine(PlayingSpritesheet());
    }

    public void StopSpritesheet()
    {
        playingSpritesheet = false;
    }

    private IEnumerator PlayingSpritesheet()
    {
        playingSpritesheet = true;
        renderer.material = material;
        // The spacing is loopTime split across the events; a loopTime of 1 with 4 events waits
        // 0.25 s after each.
        WaitForSeconds waiter = new WaitForSeconds(material.GetFloat(ShaderID.noRegion.loopTime) / onTimer.Length);
        do
        {
            // Restarts the shader's animation clock at each loop.
            renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
            foreach (UltEvent methods in onTimer)
            {
                methods.Invoke();
                yield return waiter;
            }
        } while (playingSpritesheet);
        renderer.material = original;
    }
}
