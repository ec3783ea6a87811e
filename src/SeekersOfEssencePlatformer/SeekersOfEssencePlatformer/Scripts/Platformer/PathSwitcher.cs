/*
 * Runs a follower through a chain of paths. Start loads the current path 25 units in. While
 * following is set, each physics step checks for the path's end and then eases the speed. At the
 * end a path can save its goal and respawn the player, and its PathGetter picks the next path,
 * which starts at 0 with its own speed changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public sealed class PathSwitcher : MonoBehaviour
{
    [Serializable]
    public struct SpeedChanges
    {
        [Serializable]
        private struct NextChangingSpeed
        {
            public float distance;
            public float goal;
            public float change;
        }

        public ChangingSpeed current;
        [SerializeField] private List<NextChangingSpeed> next;

        /// <summary>
        /// Entries must be sorted by distance, since only the first is checked, and at most one is
        /// applied per call. The list is shared with the PathSwitchingInfo the struct was copied
        /// from.
        /// </summary>
        public void Refresh(float distance)
        {
            if (next.Count == 0)
                return;

            if (distance < next[0].distance)
                return;
            
            current.goal = next[0].goal;
            current.change = next[0].change;
            next.RemoveAt(0);
        }
    }
    
    [Serializable]
    public struct ChangingSpeed
    {
        public float goal;
        public float change;
    }

    [SerializeField] private PathFollower lore;
    [SerializeField] private PathSwitchingInfo[] paths;
    [SerializeField] private float[] speed;
    [field: SerializeField] private bool following { get; set; }

    private uint currentPath;
    private SpeedChanges speedChanges;

    private void Start()
    {
        PathSwitchingInfo switching = paths[currentPath];

        lore.pathCreator = switching.creator;
        lore.distanceTravelled = 25;
        speedChanges = switching.speedChanges;
    }

    private void FixedUpdate()
    {
        if (!following)
            return;

        // GetClosestTimeOnPath runs from 0 to 1, so 1 means the nearest point is the path end.
        if (paths[currentPath].creator.path.GetClosestTimeOnPath(lore.transform.position) >= 1)
        {
            EndPath();
        }

        UpdateSpeed();
    }

    private void SwitchPath(uint index)
    {
        lore.distanceTravelled = 0;
        currentPath = index;
        PathSwitchingInfo switching = paths[currentPath];
        lore.pathCreator = switching.creator;
        speedChanges = switching.speedChanges;
    }

    private void EndPath()
    {
        PathSwitchingInfo switching = paths[currentPath];

        if (switching.goal.scene != "")
        {
            Savegame.self.location = switching.goal;
            PlayerInfo.ScheduleSave();
            PlayerInfo.Respawn();
        }

        if (switching.pathGetter)
        {
            SwitchPath(switching.pathGetter.nextPath);
        }
    }

    /// <summary>
    /// Moves speed toward the goal by change per second and clamps at the goal. Example: speed 5,
    /// goal 8, change 2 and step 0.02 add 0.04 per step, reaching 8 after 75 steps.
    /// </summary>
    private void UpdateSpeed()
    {
        speedChanges.Refresh(lore.distanceTravelled);

        float goal = speedChanges.current.goal;

        if (lore.speed == goal) return;

        float change = speedChanges.current.change;

        if (lore.speed < goal)
        {
            lore.speed += change * Time.fixedDeltaTime;

            if (lore.speed > goal)
            {
                lore.speed = goal;
            }
        }
        else
        {
            lore.speed -= change * Time.fixedDeltaTime;

            if (lore.speed < goal)
            {
                lore.speed = goal;
            }
        }
    }
}
