/*
 * Runs the basketball minigame. Enabling it turns on the loot spawner, the score investigator and
 * every competitor found under it, and starts a loop that keeps about one spawned ball per living
 * competitor. Competitors call OnScoreChanged, which is forwarded to the ScoreInvestigator.
 * Competitors also raise killedPlayerCount when knocked out, which shrinks the ball quota.
 * MakeScoreList writes a ranking of all competitors, highest score first, into scoreListText.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public sealed class BasketballGame : MonoBehaviour
{
    [SerializeField] BallCharger spawnBall;
    [SerializeField] BasketballLootSpawner lootSpawner;
    [SerializeField] ScoreInvestigator scoreInvestigator;
    public TextMeshProUGUI scoreListText;
    [SerializeField] private float ballRadius = 5;
    [SerializeField] private float ballSpawnTime = 1;

    /// <summary>
    /// Destroyed balls compare equal to null in Unity and are pruned on every spawn tick.
    /// </summary>
    [HideInInspector] public List<BallCharger> balls = new List<BallCharger>();

    [HideInInspector] public BasketballCompetitor[] competitors;

    public uint killedPlayerCount { get; set; }
    /// <summary>
    /// The quota of balls in play is the number of competitors minus the number knocked out.
    /// </summary>
    private uint livingPlayerCount => (uint)competitors.Length - killedPlayerCount;

    Coroutine spawningBalls;
    

    /// <summary>
    /// Competitors are gathered once. Awake runs before OnEnable, so the array is filled before
    /// they are enabled.
    /// </summary>
    void Awake()
    {
        competitors = GetComponentsInChildren<BasketballCompetitor>();
    }

    void OnEnable()
    {
        lootSpawner.enabled = true;
        scoreInvestigator.enabled = true;
        foreach(BasketballCompetitor competitor in competitors)
            competitor.enabled = true;
        spawningBalls = StartCoroutine(SpawningBalls());
    }

    void OnDisable()
    {
        lootSpawner.enabled = false;
        scoreInvestigator.enabled = false;
        foreach (BasketballCompetitor competitor in competitors)
            competitor.enabled = false;
        StopCoroutine(spawningBalls);
        spawningBalls = null;
    }


    /// <summary>
    /// Returns the first competitor whose player matches, or null.
    /// </summary>
    private BasketballCompetitor GetCompetitor(Player player)
    {
        foreach (BasketballCompetitor competitor in competitors)
            if( competitor.player == player) 
                return competitor;

        return null;
    }

    /// <summary>
    /// Sorts all <cref name="BasketballCompetitor"/>, updates the <cref name="scoreListText"/> and shows the <cref name="scoreListText"/>.
    /// </summary>
    public void MakeScoreList()
    {
        // Sorts a copy, so the order of the competitors array is left unchanged.
        BasketballCompetitor[] players = new BasketballCompetitor[competitors.Length];
        int i = 0;
        foreach(BasketballCompetitor competitor in competitors)
        {
            players[i++] = competitor;
        }
        
        // sort the list
        System.Array.Sort(players, delegate(BasketballCompetitor competitor1, BasketballCompetitor competitor2)
        {
            // Sorts by ascending score and the loop below walks backwards, so row 1 has the
            // highest score. Array.Sort is not stable, so tied competitors may be listed in any
            // order.
            return competitor1.score.CompareTo(competitor2.score);
        });

        // for all players  
        int x = 0;
        // Appends to the existing text: a header line first, then one line per competitor.
        scoreListText.text += "         Spieler           Kills        Punkte\n\n";
        for(int j = players.Length - 1; j >= 0; j--)
        {
            // calculate position
            x++;
            // Living competitors show name, kills and score. Dead competitors show a dagger in the
            // score column.
            if(!players[j].isDead)
            {
                scoreListText.text += string.Format("{0}. {1}\t \t {2}\t \t{3}\n", x, players[j].player.name, players[j].killCounter, players[j].score);
            }
            else
            {
                // The competitor whose player object has exactly this name is listed as You.
                if(players[j].player.name == "BärGrün(Clone)")
                {
                    scoreListText.text += string.Format("{0} . <color=#006400>You</color>\t \t \t {1}\t \t<color=#660000>{2}</color>", x, players[j].killCounter, "†");
                }
                else
                {
                    scoreListText.text += string.Format("{0}. {1}\t \t {2}\t \t<color=#660000>{3}</color>", x, players[j].player.name, players[j].killCounter, "†");
                }
                
                scoreListText.text += "\n";
            }
        }
    }


    public void OnScoreChanged()
    {
        scoreInvestigator.OnScoreChanged();  
    }

    /// <summary>
    /// Every ballSpawnTime seconds, spawns at most one ball, and only while fewer balls exist than
    /// living players. Example: 4 competitors with 1 knocked out give a quota of 3, so with 3 balls
    /// alive nothing spawns.
    /// </summary>
    IEnumerator SpawningBalls()
    {
        WaitForSeconds ballWaiter = new WaitForSeconds(ballSpawnTime);
        while(true)
        {
            yield return ballWaiter;
            
            balls.RemoveAll(ball => ball == null);
            if(balls.Count < livingPlayerCount)
            {
                Vector3 position;

                // Draws a new spawn position each frame until CheckOverlap with radius 2 reports
                // it free.
                while(true)
                {
                    position = lootSpawner.SpawnPosition(ballRadius);
                    if(!lootSpawner.CheckOverlap(position, 2))
                        break;
                    
                    yield return null;
                }

                BallCharger ball = Instantiate(spawnBall, position, Quaternion.identity);
                // Parents the ball to the game object.
                ball.transform.parent = transform;
                balls.Add(ball);
            }
        }
    }
}
