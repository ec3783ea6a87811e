using UnityEngine;

public sealed class WaterMovementAudio : MonoBehaviour
{
    [SerializeField] private PlayAudio audio = default;
    [SerializeField] AudioSource source = default;
    [SerializeField] float abspielWert = 0.5f;

    private Rigidbody rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        // Plays only while the source is silent and the body spins faster than abspielWert in
        // radians per second.
        if (!source.isPlaying)
        {
            if (rigidbody.angularVelocity.magnitude > abspielWert)
            {
                audio.PlayClipNoOverlap();
            }
        }
    }
}
