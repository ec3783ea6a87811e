/*
 * Switches on a set of scene components at once. Rotators, essence switchers, scrolling textures
 * and essence objects are enabled, and each crystal animator plays its Activate state. Enable only
 * turns things on and keeps no state of its own.
 */
using UnityEngine;

/// <summary>
/// Bewegt den Transporter.
/// </summary>
public sealed class EnableTransporterSystem : MonoBehaviour
{
    [SerializeField]
    private AxisRotator[] rotate;
    [SerializeField]
    private EssenceSwitcher[] essenceSwitchers;
    [SerializeField]
    private ScrollingTexture[] scrollBand;
    [SerializeField]
    private EssenceObject[] kristall;
    [SerializeField]
    private Animator[] kristallAnim;

    public void Enable()
    {
        foreach (AxisRotator rotator in rotate)
        {
            rotator.enabled = true;
        }
        foreach (EssenceSwitcher switcher in essenceSwitchers)
        {
            switcher.enabled = true;
        }
        foreach (ScrollingTexture scrollingTexture in scrollBand)
        {
            scrollingTexture.enabled = true;
        }

        foreach (EssenceObject essenceObject in kristall)
        {
            essenceObject.enabled = true;
        }

        foreach (Animator animator in kristallAnim)
        {
            // Each Animator needs a state named Activate for Play to find it.
            animator.Play("Activate");
        }
    }
}
