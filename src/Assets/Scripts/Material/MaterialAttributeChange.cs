/*
 * Sets the material's vertical scroll speed at once, or eases it toward a target in FixedUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]

public sealed class MaterialAttributeChange : MonoBehaviour {
    public MeshRenderer toChange;
    void Start() {
        toChange = GetComponent<MeshRenderer>();
    }
    float speedTarget;
    void FixedUpdate() {
        float speed = toChange.material.GetFloat(ShaderID.noRegion.scrollSpeedY);
        if (speedTarget != speed) {
            // Each step closes acceleration × fixedDeltaTime of the gap. For example, with speed
            // 0, target 10, acceleration 5 and a step of 0.02, the speed goes to 1, then 1.9.
            // Acceleration stays 0 until ChangeSpeedSmooth is called, so the speed does not change
            // before then.
            toChange.material.SetFloat(ShaderID.noRegion.scrollSpeedY, Mathf.Lerp(speed, speedTarget, acceleration * Time.fixedDeltaTime));
        }
    }

    public void ChangeSpeed(float speed) {
        toChange.material.SetFloat(ShaderID.noRegion.scrollSpeedY, speed);
        speedTarget = speed;
    }

    float acceleration;
    public void ChangeSpeedSmooth(float speed, float acceleration) {
        this.acceleration = acceleration;
        speedTarget = speed;
    }


}
