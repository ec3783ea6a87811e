/*
 * Acts as a landing spot for BarrelJumper: Enter and Leave each play the particle burst and fire
 * their event, and the highlight calls fire events and set this object's emission to 1 or 0.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class Barrel : MonoBehaviour
{
	[SerializeField] private ParticleSystem par;
	[SerializeField] private UltEvent onEnter;
	[SerializeField] private UltEvent onLeave;
	[SerializeField] private UltEvent onHighlight;
	[SerializeField] private UltEvent onHighlightEnd;

	private IEnumerator Start()
	{
		yield return null;
	}

	public void Enter()
	{
		par.Play();
		onEnter.Invoke();
	}

	public void Leave()
	{
		par.Play();
		onLeave.Invoke();
	}

	public void HighlightOn()
	{
		onHighlight.Invoke();
		// Reading Renderer.material gives this renderer its own material instance, so only this
		// barrel's emission changes.
		GetComponent<Renderer>().material.SetFloat(ShaderID.noRegion.emission, 1.0f);
	}

	public void HighlightOff()
	{
		onHighlightEnd.Invoke();
		GetComponent<Renderer>().material.SetFloat(ShaderID.noRegion.emission, 0.0f);
	}
}
