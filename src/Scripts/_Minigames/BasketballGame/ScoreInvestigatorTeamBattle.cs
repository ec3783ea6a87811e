/*
 * Watches the outcome of the team battle. OnEnable counts the enemy-team competitors once. Each
 * FixedUpdate updates the hearts and starts a coroutine that, after one second, counts the
 * inactive enemies and, in the enhanced version, the inactive non-enemy competitors other than the
 * main player. Because a new coroutine starts every physics step, many runs are pending at once
 * and all of them share the same counters. One inactive teammate shows the lose screen in slow
 * motion; once every enemy is inactive, playerHasWon fires once and time stops.
 */
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class ScoreInvestigatorTeamBattle: ScoreInvestigator
{
  [SerializeField] private BasketballGame basketBallControllerBattleRoyale = null;
  [SerializeField] private bool isEnhancedVersion;
  [SerializeField] private UltEvent playerHasWon;

  /// <summary>
  /// Ensures playerHasWon is invoked at most once, even though many coroutine runs reach the win
  /// check.
  /// </summary>
  private bool InvokeIsOver = false;
  private GameObject me;
  private int counterEnemy = 0, counterPlayer = 0, howMuchEnemies;

  public sealed override void OnScoreChanged()
  {

  }

  private void OnEnable()
  {
    me = PlayerInfo.GetMainPlayer().gameObject;
    foreach (BasketballCompetitor competitor in basketBallControllerBattleRoyale.competitors)
    {
      BasketballInput input = competitor.player.GetComponent<BasketballInput>();
      // Competitors without a BasketballInput are left out of the enemy total.
      if (input && input.basketballTeam == BasketballInput.Team.Enemy) { howMuchEnemies++; }
    }
  }

  private void FixedUpdate()
  {
    StartCoroutine(LookForTeams());
    MainPlayerChecks();
  }

  private IEnumerator LookForTeams() {
      yield return new WaitForSeconds(1f);
      foreach (BasketballCompetitor competitor in basketBallControllerBattleRoyale.competitors)
        if (competitor.player != me && 
            competitor.player.GetComponent<BasketballInput>().basketballTeam == BasketballInput.Team.Enemy &&
            !competitor.player.isActiveAndEnabled) counterEnemy++;

      if (this.isEnhancedVersion)
      {
        foreach (BasketballCompetitor competitor in basketBallControllerBattleRoyale.competitors)
          if (competitor.player != me && 
              competitor.player.GetComponent<BasketballInput>().basketballTeam != BasketballInput.Team.Enemy &&
              !competitor.player.isActiveAndEnabled) counterPlayer++;
      }

      // counterPlayer stays 0 unless isEnhancedVersion is set, so this lose check applies only to
      // the enhanced version, and only when exactly one teammate is inactive.
      if (counterPlayer == 1)
      {
        loseCanvas.SetActive(true);
        Time.timeScale = .15f;
        PlayerInfo.blocked = true;
      }

      // With no enemies, both counts are 0, so the win fires after the first one-second wait.
      if (counterEnemy == howMuchEnemies)
      {
        if (!this.InvokeIsOver) playerHasWon.Invoke();
        // With timeScale at 0, the scaled WaitForSeconds of pending runs never completes and
        // FixedUpdate stops running.
        Time.timeScale = 0;
        this.InvokeIsOver = true;
      }
        
      counterPlayer = 0;
      counterEnemy = 0;
  }

  public sealed override void RestartBattleRoyale()
  {
    loseCanvas.SetActive(false);
    PlayerInfo.blocked = false;
    PlayerInfo.FinishPixelmode();
    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
  }
}
