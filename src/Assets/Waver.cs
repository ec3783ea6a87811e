using UnityEngine;

public abstract class Waver : MonoBehaviour
{
    public enum WaveKind
    {
        Linear,
        Sine
    }

    [SerializeField] private WaveKind waveKind = WaveKind.Sine;

    /// <summary>
    /// Calculate the factor from the phase value and the given waveKind.
    /// </summary>
    public void SetPhase(float movementPhase)
    {
        var factor = 0f;
        switch(waveKind)
        {
            case WaveKind.Linear:
                factor = movementPhase;
                // Linear rises to 1 at phase 1 and then falls, e.g. phase 1.25 gives 0.75.
                if(factor > 1)
                {
                    factor = 2 - factor;
                }
                break;

            case WaveKind.Sine:
                // Eases from 0 at phase 0 to 1 at phase 1 and back to 0 at phase 2; phase 0.5
                // gives 0.5.
                factor = 0.5f - Mathf.Cos(movementPhase * Mathf.PI) / 2;
                break;
        }
		SetFactor(factor);
    }
	
	/// <summary>
	/// Set the factor to 0
	/// </summary>
	public void Revert()
	{
		SetFactor(0f);
	}
	
	/// <summary>
	/// Method called from SetPhase
	/// </summary>
	/// <param name="factor"></param>
	protected abstract void SetFactor(float factor);
}
