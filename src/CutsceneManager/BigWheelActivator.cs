/*
 * Plays a one-time cutscene through the attached CutsceneTrigger and switches to cutsceneCam.
 * Afterwards, OnCutsceneEnd enables a stored object, points the player's camera controller at
 * runCam and queues a run of camera shakes. The started flag makes repeated StartCutscene calls do
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(CutsceneTrigger))]
public sealed class BigWheelActivator : MonoBehaviour
{
    [SerializeField] private GameObject activatableObject;

    [Header("Cameras")]
    [SerializeField] private Transform cutsceneCam;
    [SerializeField] private Transform runCam;

    [Header("Shaking")]
    [SerializeField] private uint shakeRepeat = 4;
    [SerializeField] private float shakeStrength = 0.2f;
    [SerializeField] private float shakeDuration = 8;

    private bool started;
    private CutsceneTrigger cutsceneTrigger;

    void Awake()
    {
        cutsceneTrigger = GetComponent<CutsceneTrigger>();
    }

    public void StartCutscene()
    {
        if (started)
        {
            return;
        }

        started = true;
        cutsceneTrigger.StartAnimation();
        PlayerInfo.SwitchCameras(cutsceneCam, 0);
    }

    public void OnCutsceneEnd()
    {
        activatableObject.SetActive(true);

        PlayerInfo.Data playerData = PlayerInfo.GetPlayer();
        playerData.cameraController.target = runCam;
        playerData.cameraController.targetDuration = 0.5f;

        for (uint i = 0; i < shakeRepeat; i++)
        {
            // Shakes start at 1.2 seconds and follow every 4 seconds. With shakeRepeat 4 they fire
            // at 1.2, 5.2, 9.2 and 13.2 seconds, and shakeRepeat 0 schedules none.
            Utilities.InvokeDelayed(this, () => playerData.cameraController.ShakeCamera(shakeStrength, shakeDuration, true, true, true, 0.3f), i * 4 + 1.2f);
        }
    }
}
