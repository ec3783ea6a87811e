/*
 * Drives the wavers through a repeating cycle: wave out, stay out, wave back, stay back. waveTime
 * is split between the two wave phases and pauseTime between the two stays by their distribution
 * values, and each phase change fires its event. One coroutine, started on enable, counts time
 * with the chosen clock. Leftover time carries into the next phase so the cycle does not drift.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class WaveTimer : WaveModifier 
{
	public enum UpdateMode
	{
		Time,
		FixedTime,
		UnscaledTime
	}
	
	public enum Phase
	{
		WaveOut,
		StayOut,
		WaveBack,
		StayBack
	}
	[SerializeField] private UltEvent waveOut = null;
	[SerializeField] private UltEvent stayOut = null;
	[SerializeField] private UltEvent waveBack = null;
	[SerializeField] private UltEvent stayBack = null;

	public float waveTime = 1f;
	[Range(0, 1)]
	public float waveTimeDistribution = 0.5f;

	public float pauseTime = 0f;
	[Range(0, 1)]
	public float pauseTimeDistribution = 0.5f;

	[SerializeField] private UpdateMode updateMode = UpdateMode.FixedTime;
	[Range(0, 1)]
	[SerializeField] private float startTime = 0f;
	[Range(0, 1)]
	[SerializeField] private float randomTimeOffset = 0f;
	
	public Phase phase = Phase.WaveOut;


	public bool pausedRetracted = false;
	
	private float time = 0f; 
	
	private Coroutine updating = null;

	public void SetWaveTime(float time)
	{
		this.waveTime = time;
	}

	public void SetPauseTime(float time)
	{
		this.pauseTime = time;
	}


	new private void Awake()
	{
		base.Awake();
		
		ResetTime();
	}

	private void ResetTime()
	{
		// Sets the starting point within one cycle. For example, waveTime 1, pauseTime 1 and
		// startTime 0.25 give 0.5. The random offset is then added, and one cycle is subtracted if
		// the result overshoots; that time counts into the serialized phase.
		time = (waveTime + pauseTime) * startTime;
		
		if(randomTimeOffset > 0f)
			time += (waveTime + pauseTime) * Random.Range(0f, randomTimeOffset);

		if (time >= waveTime + pauseTime)
			time -= (waveTime + pauseTime);
		
		// Only the current phase's event fires here; the wavers are first set when the coroutine
		// runs.
		switch(phase)
		{
			case Phase.WaveOut:
				waveOut.Invoke();
				break;
				
			case Phase.StayOut:
				stayOut.Invoke();
				break;
				
			case Phase.WaveBack:
				waveBack.Invoke();
				break;
				
			case Phase.StayBack:
				stayBack.Invoke();
				break;
		}
	}

	private void OnEnable()
	{
		updating = StartCoroutine(Updating());
	}
	
	private void OnDisable()
	{
		StopCoroutine(updating);
		updating = null;
	}

	/// <summary>
	/// Stops the cycle wherever it is. Resume restarts from wave out with a freshly computed start
	/// time.
	/// </summary>
	public void PauseRetracted()
	{
		if(updating == null)
			return;

		StopCoroutine(updating);
		updating = null;
	}

	public void Resume()
	{
		phase = Phase.WaveOut;
		ResetTime();
		updating = StartCoroutine(Updating());
	}

	private float deltaTime
	{
		get
		{
			switch(updateMode)
			{
				case UpdateMode.Time:
					return Time.deltaTime;
					
				case UpdateMode.FixedTime:
					return Time.fixedDeltaTime;
					
				case UpdateMode.UnscaledTime:
					return Time.unscaledDeltaTime;
			}
			
			return 0f;
		}
	}
	
	private IEnumerator Updating()
	{
		float phaseDuration = 0f;
		// A null yield waits one frame; fixed-time mode waits for the physics step so the step
		// matches deltaTime.
		YieldInstruction waiter = (updateMode == UpdateMode.FixedTime) ? Utilities.yieldFixedUpdate : null;
		
		yield return waiter;
		
		while(true)
		{
			switch(phase)
			{
				case Phase.WaveOut:
					// out wave
					phaseDuration = waveTime * waveTimeDistribution;
					
					while(time < phaseDuration)
					{
						SetWaverPhase(time / phaseDuration);
						yield return waiter;
						time += deltaTime;
					}
					
					// Subtracting instead of zeroing keeps the overshoot. A zero-length phase
					// passes straight through without updating the wavers.
					time -= phaseDuration;
					
					phase = Phase.StayOut;
					stayOut.Invoke();
					break;
					
				case Phase.StayOut:
					// stay out
					phaseDuration = pauseTime * pauseTimeDistribution;
					SetWaverPhase(1f);
		
					while(time < phaseDuration)
					{
						yield return waiter;
						time += deltaTime;
					}
					
					time -= phaseDuration;
					phase = Phase.WaveBack;
					waveBack.Invoke();
					break;
					
				case Phase.WaveBack:
					// back wave
					phaseDuration = waveTime * (1f - waveTimeDistribution);
					
					while(time < phaseDuration)
					{
						// The phase runs from 1 to 2 on the way back. Linear mode maps it down as
						// 2 minus the phase, and Sine keeps falling; for example, 1.5 gives 0.5.
						SetWaverPhase(1f + time / phaseDuration);
						yield return waiter;
						time += deltaTime;
					}
					time -= phaseDuration;
					
					phase = Phase.StayBack;
					stayBack.Invoke();
					break;
					
				case Phase.StayBack:
					// stay back
					phaseDuration = this.pauseTime * (1f - pauseTimeDistribution);
					SetWaverPhase(0f);
					
					while(time < phaseDuration)
					{
						yield return waiter;
						time += deltaTime;
					}
					
					time -= phaseDuration;
					
					phase = Phase.WaveOut;
					waveOut.Invoke();
					break;
					
				default:
					yield break;
			}
		}
	}
}
