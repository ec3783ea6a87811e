/*
 * Animates the wavers between closed (phase 0) and open (phase 1) over openDuration or
 * closeDuration, using one coroutine stepped per fixed update. The start events fire when open
 * flips, and the finish events fire when a move reaches its end. opened or closed fire only when
 * the settled state really changed, as tracked by wasOpen. FinishPhase and FinishAction jump
 * straight to the end, and disabling the component runs FinishAction.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class WaveSwitcher : WaveModifier
{
	public UltEvent opened = null;
	public UltEvent closed = null;

	[SerializeField] private UltEvent finishOpen = null;
	[SerializeField] private UltEvent finishClose= null;

	[SerializeField] private UltEvent startOpen = null;
    [SerializeField] private UltEvent startClose= null;

	[SerializeField] private bool _open = false;
    private bool wasOpen = false;
	
	public bool open
	{
		get
		{
			return _open;
		}
		set
		{
			if(_open == value)
				return;
			
			_open = value;
			(value ? startOpen : startClose).Invoke();
			
			// The running coroutine reads open on each step, so a reversal mid-move turns it
			// around instead of starting a second one.
			if(switching == null)
				switching = StartCoroutine(Switching());
		}
	}
	
	[SerializeField] private float openDuration = 1f;
	[SerializeField] private float closeDuration = 1f;

    private float phase = 0f;
	
	private Coroutine switching = null;
	
	void Start()
	{
		// Start snaps the wavers to the serialized state without raising any event.
		wasOpen = open;
		FinishPhase();
	}
		
	private IEnumerator Switching()
	{
        bool stop = false;
		while(true)
		{
			if(open)
			{
				// For example, a fixed step of 0.02 with openDuration 1 takes 50 steps.
				phase += Time.fixedDeltaTime / openDuration;
				
				if(phase >= 1f)
				{
                    if(!wasOpen)
                    {
                        opened.Invoke();
                        wasOpen = true;
                    }
                    finishOpen.Invoke();
					
					phase = 1f;
					stop = true;
				}
			}
			else
			{
				phase -= Time.fixedDeltaTime / closeDuration;
				
				if(phase <= 0f)
				{
                    if(wasOpen)
                    {
    					closed.Invoke();
                        wasOpen = false;
                    }
                    finishClose.Invoke();
					
					phase = 0f;

                    stop = true;
				}
			}
				
			SetWaverPhase(phase);
			
            if (stop)
            {
                switching = null;
                break;
            }

			yield return Utilities.yieldFixedUpdate;
		}
	}
	
	public void FinishPhase()
	{
		phase = open ? 1f : 0f;
		SetWaverPhase(phase);
		
		if(switching != null)
		{
			StopCoroutine(switching);
			switching = null;
		}
	}

    public void FinishAction()
    {
        if (open != wasOpen)
        {
            if (open)
                opened.Invoke();
            else
                closed.Invoke();
                
            wasOpen = open;
        }
        FinishPhase();
    }

    private void OnDisable()
    {
        FinishAction();
    }
}
