/*
 * Handles "Tank" objects hitting the door. A tank with steinEssenz hitting a door with holzEssenz
 * disables both spawners and light animators, shows crashEffect, hides the door's collider and
 * mesh, and destroys every "TempelradWay" object. Any other pairing shakes the door, destroys the
 * tank and shows crashEffectWheel.
 */
using UnityEngine;

public sealed class MayaDoorFunktion : MonoBehaviour
{
	[SerializeField]
	Essence holzEssenz, steinEssenz;

	[SerializeField]
	GameObject spawner1, spawner2;

	[SerializeField]
	Animator ligthAnim1, ligthAnim2;

	[SerializeField]
	GameObject crashEffect, crashEffectWheel;

    void OnCollisionEnter(Collision collision)
	{
		if (!collision.gameObject.CompareTag("Tank"))
		{
			return;
		}

		if (GetComponent<EssenceObject>().currentEssence == holzEssenz && collision.gameObject.GetComponent<EssenceObject>().currentEssence == steinEssenz)
		{
			spawner1.SetActive(false);
			spawner2.SetActive(false);
			ligthAnim1.enabled = false;
			ligthAnim2.enabled = false;
			crashEffect.SetActive(true);
			GetComponent<BoxCollider>().enabled = false;
			GetComponent<MeshRenderer>().enabled = false;
			foreach (GameObject tempelWay in GameObject.FindGameObjectsWithTag("TempelradWay"))
			{
				Destroy(tempelWay);
			}
		}
		else
		{
			GetComponent<ObjectShaker>().Shake(1.0f);
			Destroy(collision.gameObject);
			crashEffectWheel.SetActive(true);
		}
	}
}
