/*
 * When an object carrying SimpleFollowWaypoints enters this trigger, a copy of enemySprite is
 * spawned beside the main player and parented to them, so it moves with the player. A short timed
 * spawn animation then plays on the copy.
 */
using UnityEngine;
using System.Collections;

public sealed class AddEnemyToBarrel : MonoBehaviour
{
	[SerializeField] private GameObject enemySprite;
	[SerializeField] private GameObject enemySpriteClone;
	[SerializeField] private GameObject realPlayer;

	private void OnTriggerEnter(Collider col)
	{
		SimpleFollowWaypoints record = col.GetComponent<SimpleFollowWaypoints>();
		if(!record)
		{
			return;
		}

		realPlayer = PlayerInfo.GetMainPlayer().gameObject;
		// The copy sits 0.55 units along -x and 0.15 units along -y and -z from the player's
		// position, in world axes.
		enemySpriteClone = Instantiate(enemySprite, new Vector3(realPlayer.transform.position.x - 0.55f, realPlayer.transform.position.y - 0.15f, realPlayer.transform.position.z - 0.15f), Quaternion.identity);
		enemySpriteClone.transform.parent = realPlayer.transform;
		StartCoroutine(EnableSpawnAnimation());
	}

	private IEnumerator EnableSpawnAnimation()
	{
		// The clone's last child must be the spawn effect, and child 1 of child 2 must carry the
		// SkinnedMeshRenderer. The mesh appears 0.75 s in and the effect is hidden 0.25 s later, 1
		// s in all.
		Transform lastChlid = enemySpriteClone.transform.GetChild(enemySpriteClone.transform.childCount - 1);
		lastChlid.gameObject.SetActive(true);
		lastChlid.GetComponent<Animation>().enabled = true;
		yield return new WaitForSeconds(0.75f);
		enemySpriteClone.transform.GetChild(2).GetChild(1).GetComponent<SkinnedMeshRenderer>().enabled = true;
		yield return new WaitForSeconds(0.25f);
		lastChlid.gameObject.SetActive(false);
	}
}
