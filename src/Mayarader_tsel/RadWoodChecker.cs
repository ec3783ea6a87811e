/*
 * Activates Floß when a collider named "Tempelrad" carrying the Holz essence enters, but only if
 * this object is named "FloßActivator".
 */
using UnityEngine;

public sealed class RadWoodChecker : MonoBehaviour
{
	[SerializeField]
	GameObject Floß;

	[SerializeField]
	Essence Holz;

    void OnTriggerEnter(Collider other)
    {

        if ((other.name == "Tempelrad") && (other.GetComponent<EssenceObject>().currentEssence == Holz) && (gameObject.name == "FloßActivator"))
		{
			Floß.SetActive(true);
		}
    }
}
