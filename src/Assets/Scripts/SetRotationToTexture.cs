/*
 * Each frame, writes the object's Y rotation and a texture offset derived from its XZ position
 * into the renderer's shared material, so every object using that material sees the same values.
 */
using UnityEngine;

public sealed class SetRotationToTexture : MonoBehaviour
{
    [SerializeField] float scale;
    [SerializeField] string parameter;
    [SerializeField] float offset;
    [SerializeField] Vector2 rootPosition = new Vector2(0.0f, 0.0f);
    Vector2 relativePosition = new Vector2(0.0f, 0.0f);
    Vector2 rotatedPosition = new Vector2(0.0f, 0.0f);
    Renderer renderer;
    float rotation;
    Transform _myTransform;

    void Awake()
    {
        _myTransform = transform;
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        // World X and Z relative to rootPosition, stored as a 2D vector with Z in y.
        relativePosition.x = _myTransform.position.x - rootPosition.x;
        relativePosition.y = _myTransform.position.z - rootPosition.y;
        float myRotation = -_myTransform.eulerAngles.y + offset;
        // rotatedPosition is relativePosition turned 90 degrees; mixing the two by the sine and
        // cosine of the yaw rotates the offset with the object.
        rotatedPosition.x = relativePosition.y;
        rotatedPosition.y = -relativePosition.x;

        float sin = Mathf.Sin(_myTransform.eulerAngles.y / 180.0f * Mathf.PI);
        float cos = Mathf.Cos(_myTransform.eulerAngles.y / 180.0f * Mathf.PI);

        var offsetValue = rootPosition + (relativePosition * sin + rotatedPosition * cos) * scale;

        renderer.sharedMaterial.SetFloat(parameter, myRotation);
        renderer.sharedMaterial.SetTextureOffset("_MainTex", offsetValue);
        renderer.sharedMaterial.SetTextureOffset("_SecondTex", offsetValue);
    }
}
