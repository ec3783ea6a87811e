/*
 * Gives a SimpleFollowWaypoints component a new waypoint list each time the cube gains a color,
 * indexed by the color count. On start it restores progress from the save manager. It places the
 * object at the last waypoint of the list for the saved count and sets the follower to that last
 * index.
 */
using UnityEngine;

public sealed class CubeWaypointManager : MonoBehaviour
{
	[SerializeField] private Waypoints[] waypointList;
	[SerializeField] private CubeColorChanger cube;
	[SerializeField] private VerwandelndeFluesseSaveManager saveManager;

	private SimpleFollowWaypoints pathFolower;
	private int currentColorCount;

	private void Start()
	{
		pathFolower = GetComponent<SimpleFollowWaypoints>();
		// LoadSaveData overwrites this right after with the saved count.
		currentColorCount = cube.attachedColorCount;
		LoadSaveData();
	}

	private void Update()
	{
		if (cube.attachedColorCount > currentColorCount)
		{
			currentColorCount = cube.attachedColorCount;
			AddNextWaypoints(currentColorCount);
		}
	}

	private void LoadSaveData()
	{
		currentColorCount = saveManager.colors.Count;
		// Counts beyond the last list leave the follower untouched.
		if (currentColorCount > waypointList.Length - 1)
		{
			return;
		}
		var wpCount = waypointList[currentColorCount].waypoints;
		if (wpCount.Length != 0)
		{
			transform.position = wpCount[wpCount.Length - 1].position;
		}
		AddNextWaypoints(currentColorCount);

		// Set after AddNextWaypoints because that call resets the index to 0.
		pathFolower.waypointIndex = (uint)(wpCount.Length - 1);
	}

	private void AddNextWaypoints(int index)
	{
		if (index > waypointList.Length - 1)
		{
			return;
		}
		pathFolower.enabled = true;
		pathFolower.waypoints = waypointList[index].waypoints;
		pathFolower.waypointIndex = 0;
	}

	[System.Serializable]
	public struct Waypoints
	{
		public Transform[] waypoints;
	}
}
