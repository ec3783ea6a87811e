/*
 * Animates this object's scale over duration seconds in coroutines. The inward version shrinks it
 * to zero over two full turns, the outward version grows it to one over one turn, and a third only
 * scales to one. Each coroutine ends by snapping the scale and restoring the rotation captured at
 * its start, so only the scale change lasts. The rotationAxis string selects the turning axis.
 */
using System.Collections;
using UnityEngine;

public class PlateRotation : MonoBehaviour
{
    /// <summary>
    /// Accepted values are X, Y, Z, XY, XZ and YZ; anything else, including lower case, turns about
    /// (1,1,1).
    /// </summary>
    public string rotationAxis = "Z";
    public float duration = 1f;

    Transform _myTransform;

    Vector3 rotVector
    {
        get
        {
            switch (rotationAxis)
            {
                case "X":
                    return new Vector3(1, 0, 0);
                case "Y":
                    return new Vector3(0, 1, 0);
                case "Z":
                    return new Vector3(0, 0, 1);
                case "XY":
                    return new Vector3(1, 1, 0);
                case "XZ":
                    return new Vector3(1, 0, 1);
                case "YZ":
                    return new Vector3(0, 1, 1);
                default:
                    return new Vector3(1, 1, 1);
            }
        }
    }

    void Awake()
    {
        _myTransform = transform;
    }

    public void StartRotationAndScaleCoroutineInwards()
    {
        StartCoroutine(RotatingAndScalingInwards());
    }

    public void StartRotationAndScaleCoroutineOutwards()
    {
        StartCoroutine(RotatingAndScalingOutwards());
    }


    IEnumerator RotatingAndScalingInwards()
    {
        float elapsedTime = 0;
        Vector3 originalScale = _myTransform.localScale;
        Quaternion originalRotation = _myTransform.rotation;

        // rotation of two times
        while (elapsedTime < this.duration)
        {
            float lerpValue = elapsedTime / this.duration;

            // Degrees per frame scale with deltaTime / duration, so the frames of one duration add
            // up to about 720 degrees; the end rotation is then reset below regardless.
            _myTransform.Rotate(rotVector, (720 * Time.deltaTime / this.duration));

            // lerpValue runs from 0 toward 1 from the scale captured at start, so a start scale of
            // 2 gives 1 at half the duration.
            _myTransform.localScale = Vector3.Lerp(originalScale, Vector3.zero, lerpValue);

            elapsedTime += Time.deltaTime;

            yield return null;
        }
        // The loop exits before lerpValue reaches 1, so the scale is snapped exactly to zero here.
        _myTransform.localScale = Vector3.zero;
        _myTransform.rotation = originalRotation;
    }

    IEnumerator RotatingAndScalingOutwards()
    {
        float elapsedTime = 0;
        Vector3 originalScale = _myTransform.localScale;
        Quaternion originalRotation = _myTransform.rotation;

        while (elapsedTime < this.duration)
        {
            float lerpValue = elapsedTime / this.duration;

            _myTransform.Rotate(rotVector, (360 * Time.deltaTime / this.duration));

            _myTransform.localScale = Vector3.Lerp(originalScale, Vector3.one, lerpValue);

            elapsedTime += Time.deltaTime;

            yield return null;
        }
        _myTransform.localScale = Vector3.one;
        _myTransform.rotation = originalRotation;
    }

    /// <summary>
    /// Scales only; restoring the rotation leaves it as it was at start.
    /// </summary>
    IEnumerator ScalingOutwards()
    {
        float elapsedTime = 0;
        Vector3 originalScale = _myTransform.localScale;
        Quaternion originalRotation = _myTransform.rotation;

        while (elapsedTime < this.duration)
        {
            float lerpValue = elapsedTime / this.duration;


            _myTransform.localScale = Vector3.Lerp(originalScale, Vector3.one, lerpValue);

            elapsedTime += Time.deltaTime;

            yield return null;
        }
        _myTransform.localScale = Vector3.one;
        _myTransform.rotation = originalRotation;
    }

    public void StartScaleCoroutineOutwards()
    {
        StartCoroutine(ScalingOutwards());
    }
}
