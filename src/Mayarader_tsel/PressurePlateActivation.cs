/*
 * Runs a one-shot plate sequence. An object with the configured tag and matching essence staying
 * on the plate swaps the main camera for switchCam, enables the plate animator and disables the
 * chest spawner's ChildSpawner. After 1.3 seconds, Update enables both red light animators and
 * calls CT.StartAnimation. When CT.cutsceneEnded turns true, Update restores the main camera,
 * enables both spawners, hides the placeholders and clears the flag.
 */
using UnityEngine;

public sealed class PressurePlateActivation : MonoBehaviour
{
	[SerializeField]
	Animator plateAnim;

	[SerializeField]
	string tagName;

	[SerializeField]
	Essence essenceCheck;

    Camera mainCam;

    [SerializeField]
    Camera switchCam;

    bool once = false;

    [SerializeField]
    CutsceneTrigger CT;

    [SerializeField]
    GameObject redLigth1, redLigth2;

    [SerializeField]
	ObjectSpawner spawner1, spawner2;

    [SerializeField]
    GameObject chestSpawner;

    float timer;

    [SerializeField]
    GameObject radPlaceholder1, radPlaceholder2;

    bool ligthsOn;

    void OnTriggerStay(Collider other) 
	{
		if (!other.CompareTag(tagName))
		{
			return;
		}

		if (essenceCheck == null)
		{
			return;
		}

		if (other.gameObject.GetComponent<EssenceObject>().currentEssence != essenceCheck)
		{
			return;
		}

        // ligthsOn latches after the first qualifying stay, so later physics steps on the plate do
        // nothing.
        if (ligthsOn)
        {
            return; 
        }

        plateAnim.enabled = true;
        mainCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        mainCam.enabled = false;
        switchCam.enabled = true;

        chestSpawner.GetComponent<ChildSpawner>().enabled = false;

        timer = 1.3f;

        ligthsOn = true;
    }

    void Update()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;
        }
        else if (timer < 0 && ligthsOn)
        {
            redLigth1.GetComponent<Animator>().enabled = true;
            redLigth2.GetComponent<Animator>().enabled = true;
            CT.StartAnimation();

            // Exactly 0 makes both branches false, so the lights and CT.StartAnimation fire only
            // once. The initial timer of 0 is idle for the same reason.
            timer = 0;
        }

        if (CT.cutsceneEnded && !once)
        {
            // once limits the restore to the first time CT.cutsceneEnded is seen true.
            once = true;
            mainCam.enabled = true;
            switchCam.enabled = false;
            spawner1.enabled = true;
            spawner2.enabled = true;
            radPlaceholder1.SetActive(false);
            radPlaceholder2.SetActive(false);

            CT.cutsceneEnded = false;
        }
    }
}
