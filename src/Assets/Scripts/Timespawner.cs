/*
 * While the main player is within triggerdistance, a copy of obj is spawned every timer physics
 * steps, up to 8 copies. The spawner destroys itself after the eighth.
 */
using UnityEngine;

public sealed class Timespawner : MonoBehaviour
{
	[SerializeField] private int timer = 0;
	private int count;
	[SerializeField] private GameObject obj;
	[SerializeField] private GameObject path;
	[SerializeField] private float triggerdistance = 0.0f;
	private int maxcount;
	private int spawncount=0;

	private void Start()
	{

		count = 1;
		maxcount = 8;
	}

	void FixedUpdate()
	{
		// Because of short-circuiting, the countdown advances only while the player is near and
		// the cap is not reached. Starting at 1, the first spawn happens on the first near step;
		// with a timer of 50 the next follow 50 and 100 near steps later.
		if((Vector3.Distance(PlayerInfo.GetMainPlayer().transform.position, transform.position) < triggerdistance) && (spawncount < maxcount) && (--count == 0))
		{
			count = timer;
			Spawn(path);
			spawncount++;
		}

		if(spawncount == maxcount)
		{
			Destroy(gameObject);
		}
	}

	private void Spawn(GameObject wp)
	{
		GameObject child = Instantiate(obj, transform.position, transform.rotation);

		if(path)
		{
			// The prefab's child 0 must carry a BarrelFollower. Its Awake has already run during
			// Instantiate without this path, so Updatearray must be called after waypoint is set.
			BarrelFollower follower = child.transform.GetChild(0).gameObject.GetComponent<BarrelFollower>();
			follower.waypoint = wp;
			follower.Updatearray();
		}
	}

}
