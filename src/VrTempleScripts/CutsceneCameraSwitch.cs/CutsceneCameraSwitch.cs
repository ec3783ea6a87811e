/*
 * Each time this object is enabled, it hands the view from the player's camera to a cutscene
 * camera and starts the cutscene animation. A coroutine then polls every frame until
 * PlayerInfo.blocked is false, and switches back to the player's camera.
 */
using System.Collections;
using UnityEngine;

public sealed class CutsceneCameraSwitch : MonoBehaviour
{
    [SerializeField] private GameObject CutsceneCam;
    [SerializeField] private CutsceneTrigger ct;

    void OnEnable()
    {
        Camera cam = PlayerInfo.GetPlayer().cameraController.camera;
        cam.enabled = false;
        CutsceneCam.SetActive(true);
        ct.StartAnimation();
        StartCoroutine(WaitingForPlayerFree(cam));
    }

    IEnumerator WaitingForPlayerFree(Camera mainCam)
    {
        while (PlayerInfo.blocked)
        {
            yield return null;
        }
        CutsceneCam.SetActive(false);
        mainCam.enabled = true;
    }
}
