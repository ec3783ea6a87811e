/*
 * Keeps the sibling EssenceObject unscannable while this object is inside the renderer region and
 * scannable once it leaves, checking every frame.
 */
using UnityEngine;

public sealed class DominoScannable : MonoBehaviour
{
    [SerializeField]
    private RendererRegion rendererRegion;
    
    private EssenceObject essenceObject;

    private void Awake() => this.essenceObject = GetComponent<EssenceObject>();

    private void Update()
    {


        // With no region assigned, the flag is left as it is.
        if (!this.rendererRegion) return;

    

        // Writes only when the flag disagrees with the containment test.
        if (this.rendererRegion.Contains(this.transform.position) && essenceObject.isScannable)
            this.essenceObject.isScannable = false;
        else if (!this.rendererRegion.Contains(this.transform.position) && !essenceObject.isScannable)
            this.essenceObject.isScannable = true;
    }
}
