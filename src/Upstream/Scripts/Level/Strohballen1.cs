/*
 * Runs a straw-bale step in which the bale can be turned and, under certain conditions, pulled to
 * complete a button. The conditions are that bale and magnet both have the "Metal" essence and the
 * magnet's Attackable is disabled. Essence changes on either object, and the end of each turn,
 * re-run CheckBall. While ballQuer is true it plays "Kippen" instead; otherwise "Rollen" plays and
 * the button succeeds after 3.5 seconds, at most once because pulled stays set.
 */
using System.Collections;
using UnityEngine;

public sealed class Strohballen1 : MonoBehaviour
{
	[SerializeField]
	private Attackable magnet;

	[SerializeField]
	private ActivateButton button;

	[SerializeField]
	private Transform straw;

	[SerializeField]
	private Animator strawAnimator;

	[SerializeField]
	private EssenceObject strawEssence;

	[SerializeField]
	private EssenceObject magnetEssence;

	private bool ballAnimiert;

	private bool ballQuer = true;

	private bool pulled;

	private void Awake()
	{
		strawEssence.applyEvent += CheckBall;
		magnetEssence.applyEvent += CheckBall;
	}

	/// <summary>
	/// ballAnimiert ignores new turn requests until the running turn finishes.
	/// </summary>
	public void RotateStraw()
	{
		if (!ballAnimiert)
		{
			ballAnimiert = true;
			StartCoroutine(RotatingStraw());
		}
	}

	/// <summary>
	/// Five 18-degree steps, 0.05 seconds apart, turn the bale 90 degrees. When the toggle leaves
	/// ballQuer true, an extra -180 degree turn follows.
	/// </summary>
	private IEnumerator RotatingStraw()
	{
		for (int i = 0; i < 5; i++)
		{
			straw.Rotate(0f, 18f, 0f);
			yield return new WaitForSeconds(0.05f);
		}
		Utilities.Toggle(ref ballQuer);
		if (ballQuer)
		{
			straw.Rotate(0f, -180f, 0f);
		}
		CheckBall();
		ballAnimiert = false;
	}

	public void CheckBall()
	{
		if (!pulled && strawEssence.currentEssence.name == "Metal" && magnetEssence.currentEssence.name == "Metal" && !magnet.enabled)
		{
			if (ballQuer)
			{
				strawAnimator.Play("Kippen");
				return;
			}
			pulled = true;
			StartCoroutine(PullStraw());
		}
	}

	private IEnumerator PullStraw()
	{
		strawAnimator.Play("Rollen");
		yield return new WaitForSeconds(3.5f);
		button.Success();
	}
}
