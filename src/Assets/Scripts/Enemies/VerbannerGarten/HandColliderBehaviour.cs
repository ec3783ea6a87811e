using UnityEngine;

[RequireComponent(typeof(Collider))]
public sealed class HandColliderBehaviour : MonoBehaviour
{
    #region Hand Parameter

    // Animator parameter to prevent collision detection before hands can freeze the platform
    [SerializeField]
    private string parameter;

    #endregion

    private Animator animator;
    private new Collider collider;

    private void Awake() 
    {
        animator = GetComponentInParent<Animator>();
        collider = GetComponent<Collider>();
    }

    // The Collider will only activate when these hands have completed the freeze process or when their speed is 0
    private void Update()
    {
        // Recomputed every frame. The collider blocks, instead of acting as a trigger, when the
        // parameter is set or the animator is paused.
        collider.isTrigger = !animator.GetBool(parameter) && animator.speed != 0;
    }
}
