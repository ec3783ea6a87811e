/*
 * Holds camera trigger settings and lets callers scale the cached transform uniformly or put back
 * the serialized default scale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public sealed class CameraTrigger : MonoBehaviour
{
    public uint isCameraView;
    public CameraTrigger cameraTrigger;
    [SerializeField]
    private bool ignore;
    public static uint ignored;
    [SerializeField, HideInInspector]
    private Transform _myTransform;
    [SerializeField, HideInInspector]
    private Vector3 defaultScale;
    public void Scale(float scale)
    {
        _myTransform.localScale = scale * Vector3.one;
    }
    /// <summary>
    /// Undoes Scale by writing back the stored defaultScale, not a value captured when Scale ran.
    /// </summary>
    public void RevertScale()
    {
        _myTransform.localScale = defaultScale;
    }
    }
