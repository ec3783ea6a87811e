/*
 * Relays camera trigger enters and exits on this object's colliders to a list of CameraActivators,
 * so several trigger volumes can drive the same activators. Each activator counts overlaps itself,
 * so overlaps from proxies and from the activator's own triggers combine, and it switches only on
 * its first enter and last exit.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CameraActivatorProxy : MonoBehaviour {
    [SerializeField]
    private List<CameraActivator> cameraActivators = new List<CameraActivator>();

    private void Start() {
        Utilities.SetLayer(gameObject, "CameraTriggerable", true);
    }

    public void Add(CameraActivator activator) {
        // Ignoring duplicates keeps one overlap from being counted twice by the same activator.
        if(cameraActivators.Contains(activator))
            return;
        cameraActivators.Add(activator);
    }

    private void Enter(uint isCameraView) {
        foreach(var activator in cameraActivators)
            activator.Enter(isCameraView);
    }

    private void Exit(uint isCameraView) {
        foreach(var activator in cameraActivators) 
            activator.Exit(isCameraView);
    }

    private void OnTriggerEnter(Collider col) {
        var camTrigger = col.GetComponentInParent<CameraTrigger>();
        if(camTrigger)
            Enter(camTrigger.isCameraView);
    }

    private void OnTriggerExit(Collider col) {
        var camTrigger = col.GetComponentInParent<CameraTrigger>();
        if(camTrigger)
            Exit(camTrigger.isCameraView);
    }
}
