/*
 * Gives one material of this renderer a random colour at start.
 */
using UnityEngine;

public sealed class RandomColor : MonoBehaviour {
	[SerializeField]
	uint materialIndex;
	[SerializeField]
	string propertyName;
	[SerializeField]
	float hueMin;
	[SerializeField]
	float hueMax;
	[SerializeField]
	float saturationMin;
	[SerializeField]
	float saturationMax;
	[SerializeField]
	float valueMin;
	[SerializeField]
	float valueMax;
	
	void Start () {
		// Hue is set in degrees and saturation and value in percent, each scaled to 0–1; for
		// example, hue 90 becomes 0.25.
		GetComponent<Renderer> ().materials [(int)materialIndex].SetColor (propertyName, Random.ColorHSV (hueMin / 360, hueMax / 360, saturationMin / 100, saturationMax / 100, valueMin / 100, valueMax / 100));
	}
}
