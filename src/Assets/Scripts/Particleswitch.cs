/*
 * Keeps this particle object facing the direction object. Emission is turned off while a collider
 * named othername is inside the trigger and back on when it leaves.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public sealed class Particleswitch : MonoBehaviour
{
	[SerializeField] private string othername;
	[SerializeField] private GameObject direction;
	private ParticleSystem particleSystem;

	// Start is called before the first frame update
	void Start()
	{
		particleSystem = GetComponent<ParticleSystem>();

	}

	// Update is called once per frame
	void Update()
	{
		if(direction)
		{
			transform.LookAt(direction.transform.position);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		// The match is on the exact GameObject name.
		if(col.gameObject.name != othername)
		{
			return;
		}

		// EmissionModule is a struct handle, so setting enabled on this local copy still changes
		// the particle system.
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.enabled = true;
	}

	private void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.name != othername)
		{
			return;
		}

		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.enabled = false;
	}

}
