/*
 * Watches a list of objects and, when fewer than minimaleAnzahlKisten remain, fades the screen,
 * resets the player and rebuilds the setup. In the fade callback the player moves to playerReset,
 * a fresh respawnObject appears at this object's starting pose with the same playerReset, and this
 * object is destroyed. The pose is captured in Awake so the replacement appears where this one
 * began.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Kistenraetsel : MonoBehaviour
{
    [SerializeField] List<GameObject> Kisten = new List<GameObject>();
    [SerializeField] private int minimaleAnzahlKisten;
    [SerializeField] private GameObject respawnObject;
    Vector3 pos;
    Quaternion rot;
    [SerializeField] public Transform playerReset;

    void Awake()
    {
        VorbereitungRätsel();
    }

    void FixedUpdate()
    {
        SoftlockCheck();
    }

    void VorbereitungRätsel()
    {
        pos = transform.position;
        rot = transform.rotation;
    }

    void SoftlockCheck()
    {
        for (int i = 0; i < Kisten.Count; i++)
        {
            // Destroyed entries compare false through Unity's object check and are dropped from
            // the list.
            if (!Kisten[i])
            {
                Kisten.RemoveAt(i);
            }
        }

        if (Kisten.Count < minimaleAnzahlKisten)
        {
            // Disabling stops later FixedUpdate ticks from starting another fade.
            enabled = false;
            PlayerInfo.Fade(
                new(() =>
                {
                    var player = PlayerInfo.GetPlayer();
                    player.player.transform.position = playerReset.transform.position;
                    player.player.transform.rotation = playerReset.transform.rotation;
                    player.RefreshCamera();
                    Instantiate(respawnObject, pos, rot).GetComponent<Kistenraetsel>().playerReset = playerReset;
                    Destroy(gameObject);
                }
                )
                );
        }
    }
}
