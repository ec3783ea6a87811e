using UnityEngine;

/// <summary>
/// Follows a point as if it were parented to it, without entering the hierarchy.
/// </summary>
public sealed class PseudoParent : MonoBehaviour {
	OffsetTransform parent;
	bool hasParent;

	public void SetParent (OffsetTransform parent) {
		this.parent = parent;
		hasParent = true;
		Follow ();
	}

	void LateUpdate () {
		Follow ();
	}

	void Follow () {
		if (!hasParent) {
			return;
		}
		if (!ReferenceEquals (parent.transform, null) && !parent.transform) {
			hasParent = false; // the parent was destroyed
			return;
		}
		transform.position = parent.position;
	}
}
