/*
 * Copies FollowedObject's position every frame and deactivates its own GameObject after about 28
 * seconds of active frames.
 */
using UnityEngine;

public sealed class FollowingObject : MonoBehaviour
{
    [SerializeField] Transform FollowedObject;
    private float timer = 28f;

    void Update()
    {
        transform.position = FollowedObject.position;

        if (timer < 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            timer -= Time.deltaTime;
        }
    }
}
