/*
 * Decides the race outcome at the finish. The collider turns on 12 seconds after each enable, and
 * the first enemy crossing marks the enemy as winner. A player crossing only counts once
 * IncreaseTriggerCount has raised the count to 2. That crossing hides the timer canvas and plays
 * the lose or win sequence, depending on whether the enemy arrived first.
 */
using System.Collections;
using UltEvents;
using UnityEngine;

public sealed class FinishLine : MonoBehaviour
{
    [SerializeField] private GameObject timerCanvas;
    [SerializeField] private GameObject winActors;
    [SerializeField] private GameObject audience;
    [SerializeField] private TimelinePlayer endTimeline;
    [SerializeField] private MultiDialog winDialog;
    [SerializeField] private Transform endCamera;
    [SerializeField] private Transform winCamera;
    [SerializeField] private UltEvent winEvent;
    [SerializeField] private UltEvent loseEvent;

    private int triggerCount;
    private bool enemyWon;
    private Player player;
    private Collider col;

    private void Awake()
    {
        col = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        enemyWon = false;
        triggerCount = 0;
        StartCoroutine(EnableTrigger(12f));
    }
    
    /// <summary>
    /// Turning the collider off makes EnableTrigger's delay apply again after the next enable.
    /// </summary>
    private void OnDisable()
    {
        col.enabled = false;
        winActors.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Once the player's finish has pushed the count to 3, every later crossing, player or
        // enemy, is ignored. Example: two IncreaseTriggerCount calls give 2, and the player's
        // crossing makes it 3.
        if (triggerCount > 2)
            return;
        
        if (PlayerInfo.IsPlayer(other.GetComponentInParent<Player>()))
        {
            if (triggerCount < 2)
                return;
            
            triggerCount++;
            timerCanvas.SetActive(false);
            PlayCutscenes();
        }
        else if (other.GetComponentInParent<EnemyRaceInput>())
        {
            if (enemyWon)
                return;
            
            enemyWon = true;
            // The enemy's crossing shows the timer canvas, and the player's finish hides it again.
            timerCanvas.SetActive(true);
        }
    }

    private IEnumerator EnableTrigger(float delay)
    {
        yield return new WaitForSeconds(delay);
        col.enabled = true;
    }

    public void PlayCutscenes()
    {
        if (enemyWon)
        {
            PlayerLose();
        }
        else
        {
            PlayerWin();
        }
    }
    
    private void PlayerWin() 
    {
        winEvent.Invoke();
        PlayerInfo.Fade(() =>
        {
            if (winCamera)
                PlayerInfo.SwitchCameras(winCamera, 0);
            winDialog.StartDialog();
            winActors.SetActive(true);
            audience.SetActive(false);
        });
    }
    
    private void PlayerLose()
    {
        loseEvent.Invoke();
        endTimeline.StartTimeline();
        PlayerInfo.Fade(() =>
        {
            if (endCamera)
                PlayerInfo.SwitchCameras(endCamera, 0);
        });
    }

    public void IncreaseTriggerCount() => triggerCount++;
}
