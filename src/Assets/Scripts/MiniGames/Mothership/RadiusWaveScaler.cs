/*
 * Follows a Waver's factor by setting the SphereCollider's radius between the radius found in
 * Awake at factor 0 and scale at factor 1.
 */
using UnityEngine;

    [RequireComponent(typeof(SphereCollider))]
    public sealed class RadiusWaveScaler : Waver
    {
        [SerializeField]
        private float scale = 2;

        private float startRadius;
        private SphereCollider collider;
        
        private void Awake()
        {
            collider = GetComponent<SphereCollider>();
            
            startRadius = collider.radius;
        }

        protected sealed override void SetFactor(float factor)
        {
            // Mathf.Lerp clamps factor to 0–1: with start radius 1 and scale 2, factor 0.5 gives
            // radius 1.5.
            collider.radius = Mathf.Lerp(startRadius, scale, factor);
        }
    };
