/*
 * When the player enters the trigger, enables Colliders and starts driving. Update then waits
 * waitTimer seconds and moves MovedObject toward Goal at speed units per second.
 */
using UnityEngine;

public sealed class RaftActivator : MonoBehaviour
{
	[SerializeField]
	GameObject MovedObject;

    [SerializeField]
    GameObject Colliders;

    [SerializeField]
	Transform Goal;

    [SerializeField]
    float waitTimer = 1.0f;

    [SerializeField]
    float speed = 0;

    bool driving;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Entity>() is not Player)
        {
            return;
        }

        driving = true;
        Colliders.SetActive(true);
    }

    void Update()
    {
        if (!driving)
        {
            return;
        }
        
        if (waitTimer < 0)
        {
            var step = speed * Time.deltaTime; //Berechnet Ratio vom Zeitunterschied

            // MoveTowards never overshoots, so the object stops exactly at Goal. With the default
            // speed of 0 it stays put.
            MovedObject.transform.position = Vector3.MoveTowards(MovedObject.transform.position, Goal.position, step);

        } else
        {
            // waitTimer is never reset, so the wait happens only once.
            waitTimer -= Time.deltaTime;
        }

    }
}
