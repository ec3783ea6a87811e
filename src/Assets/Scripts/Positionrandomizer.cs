/*
 * Moves the object once at start by a uniform random offset within ±offsetx on x and ±offsetz on
 * z, leaving y unchanged.
 */
using UnityEngine;


public sealed class Positionrandomizer : MonoBehaviour
{
	[SerializeField] private float offsetx;
	[SerializeField] private float offsetz;

	void Start()
	{
		transform.position = new Vector3(transform.position.x + Random.Range(-offsetx, offsetx), transform.position.y, transform.position.z + Random.Range(-offsetz, offsetz));
	}
}
