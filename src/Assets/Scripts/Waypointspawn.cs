/*
 * Re-parents the active listed objects under the "Kiste6WP" root and rebuilds the waypoint array
 * of "Follower6". Because BarrelFollower reads the root's children in order, these objects become
 * waypoints on its route. The array is rebuilt again when this object is destroyed.
 */
using UnityEngine;

public sealed class Waypointspawn : MonoBehaviour
{
	[SerializeField] private GameObject origin;
	private GameObject followref;
	[SerializeField] private GameObject[] objects;

	// Use this for initialization
	void Awake()
	{
		// The name lookup replaces any origin set in the inspector.
		origin = GameObject.Find("Kiste6WP");
		followref = GameObject.Find("Follower6");

		for(int i = 0; i < objects.Length; i++)
		{
			// Inactive objects are left where they are and do not become waypoints.
			if(objects[i].activeSelf)
			{
				objects[i].transform.parent = origin.transform;
			}
		}

		followref.GetComponent<BarrelFollower>().Updatearray();
	}

	void Update()
	{
		// Re-parents this object under origin every frame, so it stays under the waypoint root
		// even if moved elsewhere.
		transform.parent = (origin.transform);
	}

	private void OnDestroy()
	{
		followref.GetComponent<BarrelFollower>().Updatearray();
	}
}
