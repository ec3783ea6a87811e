/*
 * Copies four serialized wave and pause settings onto a WaveTimer each time this component is
 * enabled and whenever ChangeTime is called.
 */
using System;
using UnityEngine;

    public sealed class ChangeCycleTime : MonoBehaviour
    {
        [SerializeField] 
        private float waveTime = 1f;
        
        [SerializeField]
        [Range(0,1)]
        private float waveTimeDistribution = .5f;

        [SerializeField] 
        private float pauseTime;
        
        [SerializeField]
        [Range(0,1)]
        private float pauseTimeDistribution = .5f;

        [SerializeField] 
        private WaveTimer waveTimer;
        
        
        
        private void OnEnable()
        {
            ChangeTime();
        }

        public void ChangeTime()
        {
            // Values are written over the timer's own, so whichever instance was enabled or called
            // last decides its timing.
            waveTimer.waveTime = waveTime;
            waveTimer.waveTimeDistribution = waveTimeDistribution;
            waveTimer.pauseTime = pauseTime;
            waveTimer.pauseTimeDistribution = pauseTimeDistribution;
        }
    }
