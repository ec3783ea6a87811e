/*
 * When a collider whose parent Entity is a Player enters the trigger, deactivates both extra
 * collider objects. It also sets a three-second timer, which Update counts down to zero.
 */
using UnityEngine;

public sealed class ColliderRemover : MonoBehaviour
{
    [SerializeField]
    GameObject CamFollower;

    float timer = 0;

    [SerializeField]
    ObjectShaker SceneShake;

    [SerializeField]
    GameObject ExtraCollider;
    [SerializeField]
    GameObject ExtraCollider2;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Entity>() is not Player)
        {
            return;
        }

        timer = 3.0f;
        ExtraCollider.SetActive(false);
        ExtraCollider2.SetActive(false);
    }

    void Update()
    {
        if (timer > 0.0f)
            timer -= Time.deltaTime;
    }
}
