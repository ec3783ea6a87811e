/*
 * Bobs an object up and down around its starting local height with a sine wave each frame and
 * tilts it around z with another sine. Roll is an alternative tilt around x that Update does not
 * call. AlterParameters retunes the bob and the z tilt at runtime.
 */
using UnityEngine;

public sealed class CubeWaveMovement : MonoBehaviour
{
	[SerializeField] private float oscillationAmplitude = 1;
	[SerializeField] private float oscillationFrequenz = 1;
	[SerializeField] private float oscillationOffset;
	[SerializeField] private float pitchStrength = 1;
	[SerializeField] private float pitchSpeed = 1;
	[SerializeField] private float rollStrength = 1;
	[SerializeField] private float rollSpeed = 1;

	private float localStartHeight;

	private void Awake()
	{
		localStartHeight = transform.localPosition.y;
	}

	private void Update()
	{
		WaveMovement();
		Pitch();
	}

	public void WaveMovement()
	{
		var newLocalPosition = transform.localPosition;
		// The offset shifts the whole wave down; e.g. amplitude 1 and offset 0.2 move y between
		// start - 1.2 and start + 0.8.
		newLocalPosition.y = localStartHeight + Mathf.Sin(Time.time * oscillationFrequenz) * oscillationAmplitude - oscillationOffset;
		transform.localPosition = newLocalPosition;
	}

	public void Pitch()
	{
		// Overwrites the whole local rotation, so Pitch and Roll cannot both apply in the same
		// frame; the later call wins.
		transform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(Time.time * pitchSpeed) * pitchStrength);
	}

	public void Roll()
	{
		transform.localRotation = Quaternion.Euler(Mathf.Sin(Time.time * rollSpeed) * rollStrength, 0, 0);
	}

	public void ResetTransform()
	{
		transform.localPosition = new Vector3(0, localStartHeight, 0);
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The fluctuate values feed the pitch, not the roll.
	/// </summary>
	public void AlterParameters(float oscillationAmplitude, float oscillationFrequenz, float oscillationOffset, float fluctuateStrength, float fluctuateSpeed)
	{
		this.oscillationAmplitude = oscillationAmplitude;
		this.oscillationFrequenz = oscillationFrequenz;
		pitchStrength = fluctuateStrength;
		pitchSpeed = fluctuateSpeed;
		this.oscillationOffset = oscillationOffset;
	}
}
