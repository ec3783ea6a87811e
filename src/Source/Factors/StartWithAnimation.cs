using UnityEngine;

/// <summary>
/// Starts its object's animation state when the object starts; the animation runs at <see cref="speed"/>.
/// </summary>
[RequireComponent(typeof(Animator))]
public sealed class StartWithAnimation : MonoBehaviour
{
	[SerializeField]
	string stateName;

	Animator animator;

	public float speed
	{
		get => animator.speed;
		set => animator.speed = value;
	}

	void Awake()
	{
		animator = GetComponent<Animator>();
	}

	void Start()
	{
		animator.Play(stateName);
	}
}
