/*
 * Lets the player push this rigidbody while touching it and slows the player during contact. A
 * collision with a Player records its rigidbody and scales its speedFactor down, and leaving
 * restores it by dividing by the same factor. Each physics step, a force along the player's facing
 * is applied if this object lies within 60 degrees of that facing.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public sealed class SlidingGrip : MonoBehaviour
{
    [SerializeField] private float gripStrength;
    [SerializeField] private float speedReduction;

    private Rigidbody self, playerRigidbody;

    private void Start() => self = GetComponent<Rigidbody>();

    private void FixedUpdate()
    {
        if (!playerRigidbody)
        {
            return;
        }
        var object1 = playerRigidbody.transform.forward;
        // object2 points from the player to this object, so the angle measures how directly the
        // player faces it.
        var object2 = transform.position - playerRigidbody.transform.position;
        var angle = Vector3.Angle(object1, object2);

        if (angle < 60)
        {
            self.AddForce(object1 * gripStrength * Time.fixedDeltaTime);
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (!(other.collider.GetComponentInParent<Entity>() is Player))
        {
            return;
        }

        playerRigidbody = other.gameObject.GetComponent<Rigidbody>();
        
        LowerMovementspeed(other);
    }
    private void OnCollisionExit(Collision other)
    {
        if (!(other.collider.GetComponentInParent<Entity>() is Player))
        {
            return;
        }

        playerRigidbody = null;
        
        IncreaseMovementspeed(other);
    }

    private void IncreaseMovementspeed(Collision other)
    {
        var player = other.gameObject.GetComponent<DefaultPlayer>();
        // Dividing by 1 - speedReduction undoes the multiply on enter; e.g. 0.25 turns 1 into 0.75
        // on enter and back to 1 on exit.
        if(player){player.speedFactor = player.speedFactor / (1 - speedReduction);}
    }

    private void LowerMovementspeed(Collision other)
    {
        var player = other.gameObject.GetComponent<DefaultPlayer>();
        if(player){player.speedFactor = player.speedFactor - player.speedFactor * speedReduction;}
    }
}
