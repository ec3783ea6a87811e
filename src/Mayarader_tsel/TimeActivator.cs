/*
 * Toggles ActivationObject in a loop. It waits ActivationTimer seconds and activates the object,
 * then deactivates it after ActivationDuration seconds and starts waiting again.
 */
using UnityEngine;

public sealed class TimeActivator : MonoBehaviour
{
	[SerializeField]
	GameObject ActivationObject;

	[SerializeField]
	float ActivationTimer, ActivationDuration;

	float timeToActivate, actualDuration;

	bool activated;


    void Awake()
    {
		timeToActivate = ActivationTimer;
		actualDuration = ActivationDuration;
    }

    // Update is called once per frame
    void Update()
    {
        if (!activated)
		{
			if (timeToActivate < 0)
			{
    			ActivationObject.SetActive(true);
			    activated = true;
			    // Only the first wait uses ActivationTimer. Every later off phase lasts a fixed 6
			    // seconds.
			    timeToActivate = 6f;
			}
			else
			{
				timeToActivate -= Time.deltaTime;
			}
        }
		else
		{
		    if (actualDuration < 0)
			{
				ActivationObject.SetActive(false);
				activated = false;
			    actualDuration = ActivationDuration;
			}
			else
			{
				actualDuration -= Time.deltaTime;
			}
        }
    }
}
