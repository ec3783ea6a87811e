/*
 * Lowers the alpha of this renderer's own material by fadeSpeed per second for fadeTime seconds;
 * once fadeTime reaches zero, Update returns without changes.
 */
using UnityEngine;

public sealed class MaterialParameterFader : MonoBehaviour
{
    [SerializeField] private float fadeTime = 1;
    [SerializeField] private float fadeSpeed = 1;
    
    private void Update()
    {
        if (fadeTime <= 0)
        {
            return;
        }
        var materialColor = GetComponent<MeshRenderer>().material.color;
        materialColor.a -= Time.deltaTime * fadeSpeed;
        GetComponent<MeshRenderer>().material.color = materialColor;
        fadeTime -= Time.deltaTime;
    }
}
