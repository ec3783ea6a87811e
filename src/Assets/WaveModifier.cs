using UnityEngine;
using UltEvents;

public abstract class WaveModifier: MonoBehaviour
{
	[SerializeField] private Waver[] wavers;

	/// <summary>
	/// Use the wavers given in the editor; if none are given, take all Waver components on this object
	/// </summary>
	protected void Awake()
	{
		// An empty list is replaced by every Waver on this object, enabled or not.
		if(wavers.Length == 0)
			wavers = GetComponents<Waver>();
	}
	
	/// <summary>
	/// Set the phase of all waves to amount
	/// </summary>
	/// <param name="phase"></param>
	protected void SetWaverPhase(float phase)
	{
		foreach(Waver waver in wavers)
			waver.SetPhase(phase);
	}

	/// <summary>
	/// Revert all waves to their default
	/// </summary>
	public void RevertWavers()
	{
		// Sets factor 0 directly, without going through the wave kind.
		foreach(Waver waver in wavers)
			waver.Revert();
	}
}
