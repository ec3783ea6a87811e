/*
 * Mirrors this component's enabled state onto a GameObject: active on enable and inactive on
 * disable, or the reverse when inactive is set.
 */
using UltEvents;
using UnityEngine;

public sealed class LinkActive : MonoBehaviour {
	[SerializeField]
	private GameObject obj;
	[SerializeField]
	private bool inactive;

    private void Awake() {
        // Defaults to this component's own GameObject when none is assigned.
        if(!obj)
            obj = gameObject;
    }

    private void OnEnable() {
		obj.SetActive(!inactive);
	}

	private void OnDisable() {
		obj.SetActive(inactive);
	}
}
