/*
 * Finish trigger for a race. StartRace clears placements and the counter, then enables the
 * collider after 12 seconds. IncreaseTriggerCount counts route triggers, and once the count
 * reaches routeTrigger, a player entering the trigger fires winEvent. PlayerLose fires loseEvent.
 * Both outcomes turn the collider off through OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UltEvents;
using UnityEngine;

public sealed class FinishLineNightRider : MonoBehaviour
{
    [SerializeField]
    private UltEvent winEvent;

    [SerializeField]
    private UltEvent loseEvent;

    [SerializeField]
    private int routeTrigger = 1;

    [HideInInspector] public int triggerCount = 0;

    [HideInInspector] public List<Collider> playerPlacements = new List<Collider>();

    private Collider collider;
    private Player player;

    void Awake()
    {
        collider = GetComponent<Collider>();
    }

    void OnDisable()
    {
        collider.enabled = false;
    }

    void OnTriggerEnter(Collider col)
    {
        if (triggerCount >= routeTrigger)
        {
            // player is assigned even when the check fails, so DeactivatePlayerVisuals uses
            // whichever entity touched the trigger last.
            if (PlayerInfo.IsPlayer(player = col.GetComponentInParent<Entity>() as Player))
            {
                PlayerWin();
            }
        }
    }

    public void StartRace()
    {
        playerPlacements.Clear();
        triggerCount = 0;

        StartCoroutine(EnableTrigger(12f));
    }

    private IEnumerator EnableTrigger(float delay)
    {
        yield return new WaitForSeconds(delay);

        collider.enabled = true;
    }

    private void PlayerWin()
    {
        winEvent.Invoke();
        // Called directly to switch the collider off, so the line is closed until the next
        // StartRace.
        OnDisable();
    }

    public void PlayerLose()
    {
        loseEvent.Invoke();
        OnDisable();
    }

    public void DeactivatePlayerVisuals()
    {
        if (!player)
        {
            return;
        }

        StandEnterable standEnterable = player.GetComponent<StandEnterable>();
        if (standEnterable)
        {
            standEnterable.visuals.gameObject.SetActive(false);
        }
    }

    public void IncreaseTriggerCount()
    {
        triggerCount++;
    }
}
