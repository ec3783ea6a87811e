/*
 * Watches scores in the battle royale. On each score change it checks for a sole survivor, which
 * fires the win or lose event, and it moves two spinning crowns onto the leading competitor's
 * player and stand. FixedUpdate updates the hearts until the main player dies. After that, Submit
 * toggles a view mode in which the camera follows the leader and Cancel reloads the scene.
 * Entering view mode restores normal time, hides the lose canvas and parks the main player at
 * staticView with zero speed.
 */
using UltEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class ScoreInvestigatorBattleRoyale: ScoreInvestigator
{
  /// <summary>
  /// Replaced in Awake by scene instances, so the serialized references only need to point to
  /// prefabs.
  /// </summary>
  [SerializeField] private SmoothParent playerCrown, basketCrown;
  [SerializeField] private Transform staticView;
  [SerializeField] private UltEvent winEvent, loseEvent;
  private bool _isViewMode;
  private BasketballCompetitor leader;

  public bool isViewMode
  {
    get => _isViewMode;
    set 
    {  
      // The assignment inside the condition stores the value and calls SetViewMode only for true;
      // assigning false just clears the flag.
      if(_isViewMode = value) { SetViewMode(); }
    }
  }

  private void Awake()
  {
    this.playerCrown = Instantiate(this.playerCrown, new Vector3(0, 10, 0),
      Quaternion.Euler(-90, 0, 0));
    this.basketCrown = Instantiate(this.basketCrown, new Vector3(0, 10, 0),
      Quaternion.Euler(-90, -40, 40));
  }

  public sealed override void OnScoreChanged()
  {
    CheckWinner();
    CheckLeader();
  }

  private void FixedUpdate()
  {
    if (this.game.competitors == null) { return; }
    // Rotates by 1 plus deltaTime degrees, which is slightly more than one degree per physics
    // step.
    if (this.playerCrown) { this.playerCrown.transform.Rotate(0, 0, 1 + Time.deltaTime); }
    if (this.basketCrown) { this.basketCrown.transform.Rotate(0, 0, 1 + Time.deltaTime); }
    if (!mainPlayerDead)
    {
      MainPlayerChecks();
    } else
    {
      PlayerInfo.Data data = PlayerInfo.GetPlayer();
      if (Input.GetButtonUp("Submit"))
      {
        // The setter already calls SetViewMode when the toggle turns view mode on, so on that path
        // SetViewMode runs twice.
        if (isViewMode = !isViewMode) { SetViewMode(); }
      }
      if (isViewMode)
      {
        if (leader) { data.cameraController.player = leader.player; }
        if (Input.GetButtonUp("Cancel"))
        {
          RestartBattleRoyale();
          return;
        }
      } else
      {
        // Outside view mode, the camera is detached from any followed player.
        data.cameraController.player = null;
      }
    }
  }

  /// <summary>
  /// Returns without firing an event as soon as a second living competitor appears, so an event
  /// fires only when exactly one competitor is left.
  /// </summary>
  private void CheckWinner()
  {
    BasketballCompetitor winner = null;
    foreach (BasketballCompetitor competitor in game.competitors)
    {
      if (!competitor.isDead)
      {
        if(winner)
        {
          winner = null;
          return;
        }
        winner = competitor;
      }
    }

    // Whether the survivor is the local player decides between the win event and the lose event.
    if (PlayerInfo.IsPlayer(winner.player)) { winEvent.Invoke(); }
    else { loseEvent.Invoke(); }
  }

  /// <summary>
  /// The leader is the first competitor with the highest score above zero; if every score is zero,
  /// leader stays null and the crowns keep their old targets.
  /// </summary>
  public void CheckLeader()
  {
    leader = null;
    uint score = 0;
    foreach (BasketballCompetitor competitor in game.competitors)
    {
      uint nscore = competitor.score;
      if (nscore > score)
      {
        score = nscore;
        leader = competitor;
      }
    }
    if (leader)
    {
      if (this.playerCrown) { this.playerCrown.data.target = leader.player.transform; }
      if (this.basketCrown) { this.basketCrown.data.target = leader.stand.transform; }
    }
  }

  public sealed override void RestartBattleRoyale()
  {
    loseCanvas.SetActive(false);
    PlayerInfo.blocked = false;
    PlayerInfo.FinishPixelmode();
    // The static PlayerInfo state is reset before the active scene reloads by name, because
    // otherwise the blocked flag would carry over into the new round.
    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
  }

  private void SetViewMode()
  {
    Time.timeScale = 1f;
    loseCanvas.SetActive(false);
    // Activates the first child of staticView as part of entering view mode.
    staticView.gameObject.transform.GetChild(0).gameObject.SetActive(true);
    Component player = PlayerInfo.GetMainPlayer();
    player.GetComponent<DefaultPlayer>().speedFactor = 0f;
    player.transform.position = staticView.position;
    player.transform.rotation = staticView.rotation;
  }
}
