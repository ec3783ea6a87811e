/*
 * Each Update counts the Shake timer down and, while shaking, puts the object at restPosition plus
 * a random offset up to strength long. The shaking flag marks that the position is displaced, so
 * stopping, by timer or by disable, restores restPosition. It is captured anew each time shaking
 * starts.
 */
using UnityEngine;

/// <summary>
/// Shakes the object around its resting position: all the time while enabled, or for the seconds given to Shake.
/// </summary>
public sealed class ObjectShaker : MonoBehaviour
{
    [SerializeField]
    float strength = 0.05f;

    [SerializeField]
    bool shakeWhileEnabled = true;

    Vector3 restPosition;
    float remainingTime;
    bool shaking;

    void OnEnable()
    {
        restPosition = transform.localPosition;
    }

    void OnDisable()
    {
        if (shaking)
        {
            transform.localPosition = restPosition;
            shaking = false;
        }
        remainingTime = 0f;
    }

    public void Shake(float duration)
    {
        if (!shaking)
        {
            restPosition = transform.localPosition;
        }
        // A shorter call never cuts a running shake: with 2 s left, Shake(1) keeps 2 s.
        remainingTime = Mathf.Max(remainingTime, duration);
    }

    void Update()
    {
        if (remainingTime > 0f)
        {
            remainingTime -= Time.deltaTime;
        }

        if (shakeWhileEnabled || remainingTime > 0f)
        {
            if (!shaking)
            {
                restPosition = transform.localPosition;
                shaking = true;
            }
            transform.localPosition = restPosition + Random.insideUnitSphere * strength;
        }
        else if (shaking)
        {
            transform.localPosition = restPosition;
            shaking = false;
        }
    }
}
