using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serves as the base for basketball score watchers, which implement restart and score-change
/// handling. Subclasses call MainPlayerChecks each physics step to keep a row of heart icons in
/// step with the main competitor's score, one heart per point. counterForHearts holds the number of
/// hearts shown, and each call moves it at most one step toward the score, so a larger jump catches
/// up over several calls. When the hearts match a score of zero, the player loses.
/// </summary>
public abstract class ScoreInvestigator: MonoBehaviour
{
  public BasketballGame game;
  public GameObject loseCanvas;
  [SerializeField] private List<GameObject> heartsPerScore = new List<GameObject>();
  [SerializeField] private Transform heartsPositionTransfrom;
  [SerializeField] private int counterForHearts;
  [SerializeField] private GameObject heartParentPrefab;
  protected bool mainPlayerDead;
  [SerializeField] private BasketballCompetitor mainCompetitor;

  public abstract void RestartBattleRoyale();
  public abstract void OnScoreChanged();

  protected void MainPlayerChecks() {
    if(!mainCompetitor) { return; }

    // A score below the shown count removes the last heart, plays its decrease animation, and
    // destroys it one second later.
    if (mainCompetitor.score < this.counterForHearts && mainCompetitor.score >= 0)
    {
      this.counterForHearts--;
      // ToArray().Length equals Count here, so this picks the most recently added heart.
      GameObject first = heartsPerScore[heartsPerScore.ToArray().Length - 1].gameObject;
      first.GetComponentInChildren<Animator>().Play("heartScoreAniDecrease");

      heartsPerScore.Remove(first);
      StartCoroutine(DestroyHeartToDelete(first));
    }
    else if (mainCompetitor.score > this.counterForHearts)
    {
      this.counterForHearts++;
      GameObject second = Instantiate(this.heartParentPrefab, Vector3.zero,
        Quaternion.identity);
      second.GetComponentInChildren<Animator>().Play("heartScoreAniIncrease");
      second.transform.parent = this.heartsPositionTransfrom;
      // Example: when counterForHearts becomes 3, the new heart sits 165 units from the anchor
      // along this object's negative right axis.
      second.transform.position = this.heartsPositionTransfrom.position - transform.right * this.counterForHearts * 55f;
      heartsPerScore.Add(second);
    }
    else if (mainCompetitor.score == 0)
    {
      loseCanvas.SetActive(true);
      Time.timeScale = .15f;
      this.mainPlayerDead = true;
      // Setting the static blocked flag makes BasketballInput zero every player's movement.
      PlayerInfo.blocked = true;
    }
  }

  /// <summary>
  /// The one-second delay gives the decrease animation time to play before the heart is destroyed.
  /// </summary>
  protected IEnumerator DestroyHeartToDelete(GameObject heartToDelete) {
    yield return new WaitForSeconds(1f);
    Destroy(heartToDelete.gameObject);
  }
}
