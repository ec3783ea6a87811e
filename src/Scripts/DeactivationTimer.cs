/*
 * Deactivates its GameObject activeDuration seconds after each enable. OnEnable rearms the
 * countdown, and the disabled flag stops any further work after deactivation is requested. With
 * the default of 0, it deactivates on the first Update.
 */
using UnityEngine;

public sealed class DeactivationTimer : MonoBehaviour
{
    [SerializeField] private float activeDuration = 0.0f;
    private float timer = 0.0f;
    private bool disabled;

    private void OnEnable()
    {
        timer = activeDuration;
        disabled = false;
    }

    void Update()
    {
        if (disabled)
        {
            return;
        }

        if (timer > 0.0f)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            gameObject.SetActive(false);
            disabled = true;
        }
    }
}
