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
        foreach (AxisRotator ist in rotate)
        {
            ist.enabled = true;
        }
        foreach (EssenceSwitcher ist in essenceSwitchers)
        {
            ist.enabled = true;
        }
        foreach (ScrollingTexture ist in scrollBand)
        {
            ist.enabled = true;
        }

        foreach (EssenceObject ist in kristall)
        {
            ist.enabled = true;
        }

        foreach (Animator animator in kristallAnim)
        {
            animator.Play("Activate");
        }
    }
}
