/*
 * At Start, gives SimpleRouteInput every Transform under the object named "RäderPassage1Waypoints
 * ", including the holder itself. The trailing space is part of the name.
 */
using UnityEngine;

public sealed class WaypointFinder : MonoBehaviour
{
	private Transform[] waypoints;
	private GameObject waypointholder;

	void Start()
	{
		waypointholder = GameObject.Find("RäderPassage1Waypoints ");
		waypoints = waypointholder.GetComponentsInChildren<Transform>();
		GetComponent<SimpleRouteInput>().targets = waypoints;
	}
}
