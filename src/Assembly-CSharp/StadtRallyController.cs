/*
 * Runs a timed target course in which targets are instantiated one at a time. When the current
 * target is destroyed, the next one appears and plusTimePerHit seconds are added to a 50-second
 * start time. If time runs out, it calls FinishPixelmode and reloads the scene. Clearing every
 * target shows a win message and hides the HUD three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class StadtRallyController : MonoBehaviour
{
    public GameObject[] targets;

    [SerializeField, Range(0, 10)]
    private float plusTimePerHit;
    [SerializeField]
    private TextMeshProUGUI timeCounterText;
    [SerializeField]
    private TextMeshProUGUI plusTimeText;
    [SerializeField]
    private TextMeshProUGUI howManyBasketsText;
    [SerializeField]
    private GameObject arrowMesh;

    [HideInInspector]
    public GameObject actualTarget;
    [HideInInspector]
    public int counter = -1;

    private float gameTimer;
    private int cacheCounter;

    private bool isWinTextSetted = false;

    private void Awake()
    {
        // The loop raises counter from -1 to 0 once, provided there is at least one target.
        foreach (GameObject target in targets)
        {
            if (counter == -1)
            {
                counter++;
            }
        }

        cacheCounter = counter;

        howManyBasketsText.text = counter + "/" + targets.Length;
        actualTarget = Instantiate(targets[counter], targets[counter].transform.position, targets[counter].transform.rotation);
        gameTimer += 50;
        timeCounterText.text = gameTimer + "";
        plusTimeText.text = "+" + plusTimePerHit;
    }

    private void FixedUpdate()
    {
        if (targets.Length <= counter)
        {
            if (isWinTextSetted)
            {
                return;
            }
            // isWinTextSetted makes the win text and its offset apply only once.
            isWinTextSetted = true;
            timeCounterText.text = "You Did it!";
            timeCounterText.transform.position = new Vector3(timeCounterText.transform.position.x, timeCounterText.transform.position.y - 225f, 0);
            timeCounterText.fontSize = 150;
            StartCoroutine(WaitForDisabling());
        }
        else
        {
            if (gameTimer <= 0)
            {
                PlayerInfo.FinishPixelmode();
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }

            gameTimer -= Time.fixedDeltaTime;
            timeCounterText.text = Mathf.Round(gameTimer * 10)/10 + "";
            // Unity reports a destroyed target as null, which marks a hit.
            if (targets.Length-1 >= counter && actualTarget == null)
            {
                // Only the first pass matches cacheCounter, so each hit adds one to counter and
                // one time bonus: counter 2 becomes 3.
                foreach (GameObject target in targets)
                {
                    if (counter == cacheCounter)
                    {
                        counter++;
                        gameTimer += plusTimePerHit;
                        StartCoroutine(ShowPlusTimeText());
                    }
                }

                howManyBasketsText.text = counter + "/" + targets.Length;
                cacheCounter = counter;
                // No instance is created after the last hit; on the next FixedUpdate, counter
                // equals the target count and the win text shows.
                if (targets.Length-1 >= counter)
                {
                    actualTarget = Instantiate(targets[counter], targets[counter].transform.position, targets[counter].transform.rotation);
                }
            }
        }
    }

    private IEnumerator WaitForDisabling()
    {
        yield return new WaitForSeconds(3);
        timeCounterText.gameObject.SetActive(false);
        howManyBasketsText.gameObject.SetActive(false);
        arrowMesh.SetActive(false);
    }

    private IEnumerator ShowPlusTimeText()
    {
        plusTimeText.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        plusTimeText.gameObject.SetActive(false);
    }
}
