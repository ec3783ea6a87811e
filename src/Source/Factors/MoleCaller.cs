/*
 * Runs a mole's appear and disappear sequence and its sprite animations. Appear starts the digging
 * effects, waits appearDelay, then shows the renderer with the appear material and closes the wave
 * switcher. FinishAppear settles into the appeared material and then an idle or animation, while
 * Disappear reverses the appearance and FinishDisappear hides it. isAppeared blocks overlapping
 * appearances, and when nextMole is set the animator plays once before that mole is asked to
 * appear, which chains moles one after another.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

#pragma warning disable IDE0090

public sealed class MoleCaller : MonoBehaviour
{
	[SerializeField]
	float appearDelay = 1f;
	[SerializeField]
	float finishDelay = 1f;

	[SerializeField]
	ParticlePauser appearParticles = default;
	[SerializeField]
	bool autoPlayAppearIdle = true;
	[SerializeField]
	bool appearAnimationIsIdle = true;

	[SerializeField]
	UltEvent startDigEvent = default;
	[SerializeField]
	UltEvent appearEvent = default;
	[SerializeField]
	UltEvent disappearEvent = default;

	[SerializeField]
	FlipSprites flipSprites = null;
	[SerializeField]
	WaveSwitcher waveSwitcher = null;
	[SerializeField]
	Animator animator = null;

	[SerializeField]
	MoleCaller nextMole = null;

	[SerializeField]
	Material appearSprite = default;
	[SerializeField]
	Material appearedAnimation = default;
	[SerializeField]
	Material[] animations = default;

	[SerializeField]
	FlipSpritesAnimationSet[] idles = default;

	[SerializeField]
	Renderer renderer;

	[SerializeField]
	uint appearAnimationIndex;

	void Start()
	{
		// The animator stays off until this mole has disappeared and a following mole is to be
		// chained.
		animator.enabled = false;
	}

	bool isAppeared { get; set; }

	public void Appear()
	{
		if(isAppeared || !gameObject.activeInHierarchy)
		{
			return;
		}
		_ = StartCoroutine(Appearing(appearDelay));
	}

	IEnumerator Appearing(
		float delay
	)
	{
		// Set before the delay, so a second Appear during the wait is ignored.
		isAppeared = true;
		startDigEvent.Invoke();
		appearParticles.on = true;
		yield return new WaitForSeconds(delay);
		renderer.enabled = true;
		appearEvent.Invoke();
		waveSwitcher.open = false;
		flipSprites.Release();
		renderer.material = appearSprite;
	}

	public void FinishAppear()
	{
		_ = StartCoroutine(FinishingAppear());
	}

	IEnumerator FinishingAppear()
	{
		renderer.material = appearedAnimation;
		appearParticles.on = false;
		if(autoPlayAppearIdle)
		{
			yield return new WaitForSeconds(finishDelay);
			if(appearAnimationIsIdle)
			{
				// appearAnimationIndex selects an idle set or an animation material, depending on
				// appearAnimationIsIdle.
				SetIdle((int)appearAnimationIndex);
			}
			else
			{
				SetAnimation((int)appearAnimationIndex);
			}
		}
		else
		{
			flipSprites.Release();
		}
	}

	public void Disappear()
	{
		if(!isAppeared)
		{
			return;
		}
		disappearEvent.Invoke();
		appearParticles.on = true;
		// Disappearing hides the main player's action button and reopens the wave switcher.
		var actionButton = PlayerInfo.GetPlayer(PlayerInfo.GetMainPlayer()).actionButton;
		waveSwitcher.open = true;
		actionButton.gameObject.SetActive(false);
		flipSprites.Release();
		renderer.material = appearSprite;
	}

	public void FinishDisappear()
	{
		appearParticles.on = false;
		isAppeared = false;
		if(nextMole)
		{
			_ = StartCoroutine(EnablingNextMole());
		}
		renderer.enabled = false;
	}

	IEnumerator EnablingNextMole()
	{
		animator.enabled = true;
		// Waiting until the end of the frame lets the newly enabled animator run once, so the
		// state info read next reflects the state it is playing.
		yield return new WaitForEndOfFrame();

		var animationStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		var animationLength = animationStateInfo.length;
		// nextMole is called only after one full length of the current animator state.
		yield return new WaitForSeconds(animationLength);

		nextMole.Appear();
	}

	public void SetAnimation(
		int index
	)
	{
		var mat = animations[index];
		flipSprites.Release();
		renderer.material = mat;
	}

	public void SetIdle(
		int index
	)
	{
		var set = idles[index];
		flipSprites.Animate(set, true);
	}

	public void ReleaseAnimation(
	)
	{
		flipSprites.Release();
	}
}
