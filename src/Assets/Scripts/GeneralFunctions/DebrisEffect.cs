/// <summary>
/// Bursts debris and particle objects out of the object. SpawnObjects places each one from the Pool
/// along the line between offsetMin and offsetMax, scaled and rotated with the object, with
/// rotation randomized by randomRotation. Debris also get an impulse from ForceInfo and a started
/// BlinkAndDisappear component. Spawn hands Pool a callback that divides localScale by debirsScale,
/// and SpawnObjects multiplies debris by it after spawning.
/// </summary>
public sealed class DebrisEffect : UnityEngine.MonoBehaviour {
    #region Definitions
    /// <summary>
    /// Impulse settings for one piece of debris. They are applied as velocity changes, so the
    /// piece's mass does not affect the result.
    /// </summary>
    [System.Serializable] public sealed class ForceInfo {
        public float upForce = 8f;
        public float randomForce = 2f;
        public float entityForce = 4f;
        public float randomTorque = 10f;
        public float randomConstantTorque = 20f;
        public float entityConstantForce;

        public void Apply(UnityEngine.GameObject obj, UnityEngine.Transform attackerTransform) {
            UnityEngine.Rigidbody rigidbody = obj.GetComponent<UnityEngine.Rigidbody>();
            // Adds a Rigidbody if the prefab lacks one, so that forces can be applied.
            if (!rigidbody)
                rigidbody = obj.AddComponent<UnityEngine.Rigidbody>();
            // Without an attacker, the away-from-attacker push and the constant force are zero,
            // leaving only the upward and random parts.
            UnityEngine.Vector3 pushDir = attackerTransform
                ? (obj.transform.position - attackerTransform.position).normalized
                : UnityEngine.Vector3.zero;
            UnityEngine.Vector3 randomPush = UnityEngine.Vector3.up * upForce;
            UnityEngine.Vector3 generalRandom = UnityEngine.Random.onUnitSphere * randomForce;
            UnityEngine.Vector3 attackerPush = pushDir * entityForce;
            rigidbody.AddForce(randomPush + generalRandom + attackerPush, UnityEngine.ForceMode.VelocityChange);
            rigidbody.AddTorque(UnityEngine.Random.onUnitSphere * randomTorque, UnityEngine.ForceMode.VelocityChange);
            // A ConstantForce is only set up when both constant values are non-zero; otherwise any
            // existing one on the object is left untouched.
            if (entityConstantForce != 0f && randomConstantTorque != 0f) {
                UnityEngine.ConstantForce constantForce = obj.GetComponent<UnityEngine.ConstantForce>();
                if (!constantForce)
                    constantForce = obj.AddComponent<UnityEngine.ConstantForce>();
                constantForce.force = pushDir * entityConstantForce;
                constantForce.torque = UnityEngine.Random.onUnitSphere * randomConstantTorque;
            }
        }
    }
    /// <summary>
    /// Numbers of particles and debris to spawn for one hit or death.
    /// </summary>
    [System.Serializable] public sealed class SpawnCounts {
        [UnityEngine.Range(0f, 20f)] public byte particleCount;
        [UnityEngine.Range(0f, 20f)] public byte debrisCount;

        public SpawnCounts(byte p, byte d) {
            this.particleCount = p;
            this.debrisCount = d;
        }
    }
    #endregion

    #region Methods
    private UnityEngine.GameObject Spawn(UnityEngine.GameObject obj, float proportion) {
        // randomRotation 0 keeps the object's rotation; 1 gives a fully random one.
        UnityEngine.Quaternion randRot = UnityEngine.Quaternion.Lerp(transform.rotation, UnityEngine.Random.rotation, randomRotation);
        // The offset is interpolated, scaled by localScale and rotated by the object's rotation
        // before being added to its position.
        return Pool.Spawn(obj, transform.position
            + transform.rotation * UnityEngine.Vector3.Scale(UnityEngine.Vector3.Lerp(offsetMin, offsetMax, proportion), transform.localScale), randRot, gameObject => { gameObject.transform.localScale /= debirsScale; });
    }
    public void SpawnObjects(UnityEngine.Transform attackerTransform, SpawnCounts spawnCounts) {
        if (debris.Length != 0)
            for (byte debrisIndex = 0; debrisIndex <= spawnCounts.debrisCount-1; debrisIndex++) {
                int totalDebrisNum = spawnCounts.debrisCount - 1;
                float proportion = 0.5f; // by default it's placed right in the middle if there's only 1 debris
                if (spawnCounts.debrisCount > 1) // more debris
                    proportion = (float)debrisIndex / totalDebrisNum;
                // Each piece picks a random prefab; the int Range excludes debris.Length.
                UnityEngine.GameObject obj = Spawn(debris[UnityEngine.Random.Range(0, debris.Length)], proportion);
                forceInfo.Apply(obj, attackerTransform);
                BlinkAndDisappear blink = obj.GetComponent<BlinkAndDisappear>();
                if (!blink)
                    blink = obj.AddComponent<BlinkAndDisappear>();
                blink.StartBlinkCoroutine();
                obj.transform.localScale *= debirsScale;
            }
        // Particles are only placed by Spawn, with no forces, blinking or scale multiplication.
        if (particles)
            for (byte particleIndex = 0; particleIndex <= spawnCounts.particleCount-1; particleIndex++) {
                int totalParticleNum = spawnCounts.particleCount - 1;
                float proportion = 0.5f;
                if (totalParticleNum > 0)
                    proportion = (float)particleIndex / totalParticleNum;
                Spawn(particles, proportion);
            }
    }
    #endregion

    #region Fields
    [UnityEngine.SerializeField] private UnityEngine.Vector3 offsetMin;
    [UnityEngine.SerializeField] private UnityEngine.Vector3 offsetMax;
    [UnityEngine.SerializeField] private UnityEngine.GameObject particles;
    [UnityEngine.SerializeField] private UnityEngine.GameObject[] debris;
    [UnityEngine.SerializeField, UnityEngine.Range(0f, 1f)] private float randomRotation = 1f;
    [UnityEngine.SerializeField] private ForceInfo forceInfo;
    [UnityEngine.SerializeField] private float debirsScale = 1f;
    #endregion
}
