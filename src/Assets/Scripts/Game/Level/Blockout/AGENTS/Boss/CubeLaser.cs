/*
 * Casts a laser each physics step from laserPoint up to distance, against layerMask and ignoring
 * triggers, and sizes a line and a capsule collider to the beam. On a hit, particles are placed
 * just in front of the hit point, facing back toward the source, and play. With no hit, the beam
 * runs its full length and the particles stop.
 */
using UnityEngine;

public sealed class CubeLaser : MonoBehaviour
{
    [SerializeField]
    private Transform laserPoint;
    [SerializeField]
    private ParticleSystem hitParticles;
    [SerializeField]
    private LayerMask layerMask;
    /// <summary>
    /// Beam length; CubeFight shrinks it to animate the laser closing and then resets it to 200.
    /// </summary>
    [SerializeField]
    public float distance = 200f;
    private LineRenderer lineRend;
    private CapsuleCollider attackCollider;

    private void Start()
    {
        this.lineRend = GetComponent<LineRenderer>();
        this.attackCollider = GetComponent<CapsuleCollider>();
    }

    private void FixedUpdate()
    {
        bool isHit = Physics.Raycast(
            this.laserPoint.position,
            this.laserPoint.forward,
            out var hit,
            this.distance,
            this.layerMask,
            QueryTriggerInteraction.Ignore);

        if (isHit)
        {
            this.DrawLaser(this.laserPoint.position, hit.point);

            var newPos = this.laserPoint.position - hit.point;
            // Sitting 0.25 units back toward the source keeps the particles off the surface.
            this.hitParticles.transform.SetPositionAndRotation(hit.point + newPos.normalized * 0.25f, Quaternion.LookRotation(newPos));

            if (!hitParticles.isPlaying)
                hitParticles.Play();
        }
        else
        {
            this.DrawLaser(this.laserPoint.position, this.laserPoint.transform.position + this.laserPoint.forward * this.distance);
            if (hitParticles.isPlaying)
                hitParticles.Stop();
        }
    }

    private void DrawLaser(Vector3 startPos, Vector3 endPos)
    {
        this.lineRend.SetPosition(0, startPos);
        this.lineRend.SetPosition(1, endPos);

        // Centres the capsule between the two ends and sets its height to the beam length, so it
        // covers the visible line.
        this.attackCollider.transform.position = startPos + (endPos - startPos) / 2;
        this.attackCollider.height = (endPos - startPos).magnitude;
    }
}
