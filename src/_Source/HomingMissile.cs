/*
 * Steers a projectile and blows it up. MoveForward turns the forward axis toward a given direction
 * by at most rotationSpeed radians per second and moves it forward at speed times speedFactor.
 * GetPlayerDirection supplies the vector to the main player's center. Explode raises its event,
 * spawns an optional explosion prefab and destroys the object.
 */
using UltEvents;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HomingMissile : MonoBehaviour
{
    [SerializeField] private GameObject explosion = null;
    [Range(0f, 1)]
    [SerializeField] private float bounciness = 0;
    [SerializeField] private bool useGravity = false;
    [SerializeField] private UltEvent explosionEvent = null;
    [SerializeField] protected float rotationSpeed;
    [SerializeField] protected float speed;
    protected Rigidbody rigidbody;

    public void MoveForward(Vector3 direction, float speedFactor)
    {
        // The turn step is computed from the old forward before the translate, so this frame's
        // move still uses the previous heading.
        Vector3 stepDirection = Vector3.RotateTowards(transform.forward, direction, rotationSpeed * Time.deltaTime, 0);
        transform.Translate(Vector3.forward * Time.deltaTime * speed * speedFactor, Space.Self);
        transform.rotation = Quaternion.LookRotation(stepDirection);
    }

    public Vector3 GetPlayerDirection()
    {
        return PlayerInfo.GetMainPlayer().center.position - transform.position;
    }

    public void Explode()
    {
        explosionEvent.Invoke();
        if (explosion)
            Instantiate(explosion, transform.position, Quaternion.identity);
        Destroy(this.gameObject);
    }

    protected void Start()
    {
        // Each instance gets its own material with the serialized bounciness. The Maximum bounce
        // combine uses the larger of the two bounciness values, and the Minimum friction combine
        // uses the smaller friction.
        PhysicMaterial physic = new PhysicMaterial();
        physic.bounciness = bounciness;
        physic.frictionCombine = PhysicMaterialCombine.Minimum;
        physic.bounceCombine = PhysicMaterialCombine.Maximum;
        GetComponent<Collider>().material = physic;
        rigidbody = GetComponent<Rigidbody>();
    }
}
