/*
 * Starts a second wheel sequence when the player enters. It enables the safety collider and swaps
 * the main camera for switchCam. It calls CT.StartAnimation, starts both red light animators,
 * shows the placeholders with the stein essence and hides the door and the chest spawner. Once
 * CT.cutsceneEnded turns true, Update hands the camera back to the player, hides the placeholders,
 * and arms both spawners with stoneWheelPrefab before enabling them. It then shakes the scene.
 */
using UnityEngine;

public sealed class TriggerWheelsAgain : MonoBehaviour
{
    [SerializeField]
    GameObject safetyCollider, redLigth1, redLigth2, radPlaceholder1, radPlaceholder2, stoneWheelPrefab, mayaDoor, chestSpawner;

    Camera mainCam;

    [SerializeField]
    Camera switchCam;

    [SerializeField]
    CutsceneTrigger CT;

    [SerializeField]
    ObjectSpawner spawner1, spawner2;

    [SerializeField]
    Essence steinEssenz;

    [SerializeField]
    ObjectShaker shaker;

    bool once = false;

    bool wasActive;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<Entity>() is not Player)
        {
            return;
        }

        // once is set only in Update after the cutscene ends. Entries before then repeat this
        // whole setup.
        if (once)
        {
            return;
        }

        safetyCollider.SetActive(true);

        mainCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        mainCam.enabled = false;
        switchCam.enabled = true;

        CT.StartAnimation();
        redLigth1.GetComponent<Animator>().enabled = true;
        redLigth2.GetComponent<Animator>().enabled = true;

        radPlaceholder1.SetActive(true);
        radPlaceholder2.SetActive(true);

        radPlaceholder1.GetComponent<EssenceObject>().ChangeEssence(steinEssenz);
        radPlaceholder2.GetComponent<EssenceObject>().ChangeEssence(steinEssenz);

        mayaDoor.SetActive(false);
        chestSpawner.SetActive(false);

        wasActive = true;
    }

    void Update()
    {
        // wasActive keeps a cutsceneEnded flag that was set before the player reached this trigger
        // from starting the ending steps.
        if (CT.cutsceneEnded && !once && wasActive)
        {
            once = true;
            // mainCam is assigned only in OnTriggerEnter. Unity's bool check is false for a
            // destroyed camera, so re-enabling is skipped in that case.
            if (mainCam)
            {
                mainCam.enabled = true;
            }
            switchCam.enabled = false;

            PlayerInfo.Data playerData = PlayerInfo.GetPlayer();
            // Pointing the controller at its own transform replaces the cutscene target.
            playerData.cameraController.target = playerData.cameraController.transform;
            playerData.cameraController.targetDuration = 0.2f;

            radPlaceholder1.SetActive(false);
            radPlaceholder2.SetActive(false);
            spawner1.gameObject.SetActive(true);
            spawner2.gameObject.SetActive(true);

            spawner1.spawnable = stoneWheelPrefab;
            spawner2.spawnable = stoneWheelPrefab;

            spawner1.enabled = true;
            spawner2.enabled = true;

            shaker.Shake(33f);

            once = true;
        }
    }
}
