/*
 * Every frame, copies the moving bridge's material onto the static start bridge. MoveBridge
 * reveals the hidden moving bridge and plays its animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class ActivateBridge : MonoBehaviour
{
    [SerializeField]
    private Animation bridge;
    [SerializeField]
    private GameObject movingBridge;
    [SerializeField]
    private GameObject startBridge;



    void Start()
    {
        movingBridge.SetActive(false);
    }

    void Update()
    {
        startBridge.GetComponent<Renderer>().material = movingBridge.GetComponent<Renderer>().material;

    }

    public void MoveBridge()
    {
        movingBridge.SetActive(true);
        bridge.Play();
        StartCoroutine(MovingBridge());
    }

    IEnumerator MovingBridge()
    {
        // canBeDestroyed stays false until the clip has had its full length to play.
        yield return new WaitForSeconds(bridge.clip.length);
        movingBridge.GetComponent<DestroyBridge>().canBeDestroyed = true;

    }
}
