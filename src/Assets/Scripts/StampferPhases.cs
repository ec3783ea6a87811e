/*
 * Switches the Stampfer's look between normal and magma. Setting magmaPhase to a new value swaps
 * the body's two material slots, turns the fire eyes on or off and sets the magma or normal
 * material on each matChanges object; setting the same value does nothing.
 */
using UnityEngine;

public sealed class StampferPhases : MonoBehaviour
{
    [SerializeField] private Material stampferNormal;
    [SerializeField] private Material stampferMagma;
    [SerializeField] private Material wallNormal;
    [SerializeField] private Material wallMagma;
    [SerializeField] private GameObject[] fireEyes;
    [SerializeField] private GameObject[] matChanges;
    [SerializeField] private SkinnedMeshRenderer stampferBody;
    private bool _magmaPhase;

    public bool magmaPhase
    {
        get => _magmaPhase;
        set
        {
            // The guard compares against the old value before _magmaPhase is written, so the swap
            // runs once per real change.
            if (magmaPhase == value)
            {
                return;
            }

            if (value)
            {
                StartMagmaPhase();
            }
            else
            {
                StopMagmaPhase();
            }

            _magmaPhase = value;
        }
    }


    void Start()
    {
        // Applies the normal look at start without touching _magmaPhase, which starts false.
        StopMagmaPhase();
    }

    private void StartMagmaPhase()
    {
        // Renderer.materials returns a copy of the array, so the edited array must be assigned
        // back; the body needs at least two material slots.
        var mats = stampferBody.materials;

        mats[1] = stampferMagma;
        mats[0] = wallMagma;

        stampferBody.materials = mats;

        foreach (var fireEye in fireEyes)
        {
            fireEye.SetActive(true);
        }

        foreach (var matChange in matChanges)
        {
            // Each matChanges object needs a SkinnedMeshRenderer or, failing that, a MeshRenderer.
            if (matChange.GetComponent<SkinnedMeshRenderer>())
            {
                matChange.GetComponent<SkinnedMeshRenderer>().material = stampferMagma;
            }

            else
            {
                matChange.GetComponent<MeshRenderer>().material = stampferMagma;
            }
                
        }
    }

    private void StopMagmaPhase()
    {
        var mats = stampferBody.materials;

        mats[1] = stampferNormal;
        mats[0] = wallNormal;

        stampferBody.materials = mats;

        foreach (var fireEye in fireEyes)
        {
            fireEye.SetActive(false);
        }

        foreach (var matChange in matChanges)
        {
            if (matChange.GetComponent<SkinnedMeshRenderer>())
            {
                matChange.GetComponent<SkinnedMeshRenderer>().material = stampferNormal;
            }

            else
            {
                matChange.GetComponent<MeshRenderer>().material = stampferNormal;
            }

        }
    }
}
