using UnityEngine;

[RequireComponent(typeof(Animator))]
//Should be enough for 3 animations (one clip with all, attacked, slept, dead)
public sealed class AnimationEntity : Entity
{
    [SerializeField] string _animation;

    public string animation { get => _animation; set => _animation = value; }

    private Animator animator;
    void Awake()
    {
        base.Awake();
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Only plays the configured state; base.Damage is not called here.
    /// </summary>
    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        animator.Play(animation);
    }
}
