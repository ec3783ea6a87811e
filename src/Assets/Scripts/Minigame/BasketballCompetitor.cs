/*
 * Represents one competitor's basket stand in the basketball minigame, which scores balls that
 * enter it, bounces away balls that arrive while it is busy, and knocks the competitor out when
 * its score reaches zero. OnBallEnter is the entry point: it locks the stand through
 * isCurrentlyUsed and then runs either RunningAnimation or the toilet coroutine, and those release
 * the lock when they finish. Every score change goes through the private score setter, which
 * refreshes scoreText and notifies the parent BasketballGame. SetScore adds the zero-score path,
 * which awards points to the living competitors through DistributePoints and then tears the stand
 * down through KillPlayer. While a player targets the stand, every child renderer's emission is
 * raised, and it is reset when the target is dropped.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Gamobject has to own an Animator, all players are represented by own BasketballCompetitor class.
/// </summary>
[RequireComponent(typeof(Animator))]
public sealed class BasketballCompetitor : ExtendedEntity
{
    /// <summary>
    ///  AudioClips and GameObjects are instantiated in the inspector.
    /// </summary>
    [SerializeField] private AudioClip successSound, failSound;
 
    /// <summary>
    /// These sprite objects are shown for 0.75 seconds at a time by PlayingScoreSpriteAnimation.
    /// </summary>
    [SerializeField] private GameObject hitSprite, failSprite, oneUpSprite, threeUpSprite, killedSprite;
    /// <summary>
    /// sizeTrigger is destroyed when the competitor is knocked out. toilet is shown while a toilet
    /// ball is blocking the stand.
    /// </summary>
    [SerializeField] private GameObject sizeTrigger, toilet;

    [SerializeField] private TextMeshProUGUI scoreText;
    /// <summary>
    /// Returned as center, so it decides where this entity is aimed at. Five seconds after a
    /// knock-out it is moved to a fixed local position.
    /// </summary>
    [SerializeField] private Transform target;
    public GameObject stand;
    [SerializeField] private GameObject basket, net, deadStand;
    
    AudioSource audioSource;
    /// <summary>
    /// The ball's animated child is reparented here so that it keeps playing after the ball object
    /// itself is destroyed.
    /// </summary>
    [SerializeField] private Transform animationParent;

    /// <summary>
    /// True while a ball animation, a toilet or a knock-out occupies the stand, and every ball that
    /// arrives then is bounced back by BlockSecondBall. RunningAnimation and AutoDestroyingToilet
    /// clear it when they end. KillPlayer sets it, so a knocked-out stand keeps rejecting balls.
    /// </summary>
    bool isCurrentlyUsed;

    /// <summary>
    /// If <cref name="_score"/> is zero, then the corresponding player is knocked out and ignored in all minigame situations.
    /// </summary>
    [SerializeField] uint _score = 0;

    /// <summary>
    /// Non-null while the toilet timer runs. BlockSecondBall checks it to play the flap animation,
    /// and a new toilet ball restarts it.
    /// </summary>
    Coroutine autoDestroyingToilet;
    [SerializeField] private float toiletDuration = 10;

    public GameObject ballCollided {get; set;}

    /// <summary>
    /// Referenced to player-entity, is not null.
    /// </summary> 
    public Player player {get; set;}
    public bool isDead => score == 0;

    /// <summary>
    /// stored kill-counter for highscore-chart
    /// </summary>
    public int killCounter { get; set; }

	/// <summary>
	/// Animator references to local gameobject <c>base.GetComponent<Animator>()</c> 
	/// </summary>
	public Animator animator { get; private set; }
    public BasketballGame game { get; private set; }

    /// <summary>
    /// Caches the Animator, AudioSource, parent game and child Player. The child Player may be
    /// null, and Start then falls back to the main player.
    /// </summary>
    protected sealed override void InitEntity()
	{
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        game = GetComponentInParent<BasketballGame>();
        // Expects a SkinnedMeshRenderer on the third child. It changes sharedMaterial, so every
        // renderer using that material loses its emission.
        base.transform.GetChild(2).gameObject.GetComponent<SkinnedMeshRenderer>().sharedMaterial.SetFloat(ShaderID.noRegion.emission, 0);
        player = GetComponentInChildren<Player>();
    }

    public sealed override bool detectable
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Reacts only to players accepted by PlayerInfo.IsPlayer. Accessing renderer.material gives
	/// each renderer its own material instance, so the highlight stays on this stand.
	/// </summary>
	public sealed override void OnTarget(Player player)
	{
		if (!PlayerInfo.IsPlayer(player))
			return;
		
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
        {
			renderer.material.SetFloat(ShaderID.noRegion.emission, 3);
        }
	}

	public sealed override void OnUntarget(Player player)
	{
		if (!PlayerInfo.IsPlayer(player))
			return;
		
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
        {
			renderer.material.SetFloat(ShaderID.noRegion.emission, 0);
        }
	}

    public uint score
    {
        get => _score; 
        
        // The setter returns early when the value is unchanged, so no text update and no game
        // notification happen in that case.
        private set
        { 
            if(_score == value) 
                return; 
            
            _score = value;
            scoreText.text = score.ToString();
            OnScoreChanged();
        }
    }

    /// <summary>
    /// player is the shooter who is credited with the knock-out. Example: at score 1 a default hit
    /// calls SetScore(shooter, 0). The shooter's competitor then gains 3 points and one kill, and
    /// every other living competitor gains 1 point. This stand is skipped because it already reads
    /// as dead.
    /// </summary>
    public void SetScore(Player player, uint newScore)
    {
        score = newScore;

        if (score > 0)
            return;
        // hits the enemy 0

        DistributePoints(player);
        KillPlayer();
    
    }

    public void OnScoreChanged()
    {
        if(game)
            game.OnScoreChanged();  
    }

    /// <summary>
    /// A ball that arrives while the stand is busy is bounced away. Otherwise failed shots only
    /// animate, heart balls add 3 points, toilet balls block the stand, and default balls animate
    /// and later subtract one point.
    /// </summary>
    public sealed override void OnBallEnter(BallInfo ball) 
    {
        if (this.isCurrentlyUsed)
        {
            BlockSecondBall(ball);
            return;
        }
        
        this.isCurrentlyUsed = true;
        // Shortens the trail to a third of a second.
        ball.GetComponent<TrailRenderer>().time = 0.33f;
        switch(ball.state)
        {
            case PowerBar.State.Fail:
                RunAnimation(ball);
                break;
            default:
                switch(ball.ballKind)
                {
                    case BallInfo.BallKind.Heart:
                        score += 3;
                        PlayScoreSpriteAnimation(threeUpSprite);
                        RunAnimation(ball);
                        break;
                    case BallInfo.BallKind.Toilet:
                        isCurrentlyUsed = true;
                        toilet.SetActive(true);
                        animator.Play("Toilette|ToiletteAction");
                        // Another toilet ball restarts the timer, so the toilet stays up for a
                        // full toiletDuration counted from the latest hit.
                        if(autoDestroyingToilet != null) StopCoroutine(autoDestroyingToilet);
                        autoDestroyingToilet = StartCoroutine(AutoDestroyingToilet());
                        // A toilet ball is removed at once and runs no ball animation.
                        Destroy(ball.gameObject);
                        break;
                    case BallInfo.BallKind.Default:
                        RunAnimation(ball);
                        break;
                }
                break;
        }
    }


    public sealed override OffsetTransform center
	{
		get
		{
			return new OffsetTransform(target);
		}
	}

    /// <summary>
    /// A competitor with its own Player child enables that player's BasketballInput and sets its
    /// _team to the main player. A competitor without one is assigned the main player itself.
    /// </summary>
    void Start()
    {
        Player mainPlayer = PlayerInfo.GetMainPlayer();
        if(player)
        {
            player.GetComponent<BasketballInput>().enabled = true;
            player._team = mainPlayer;
        }
        else
        {   
            player = mainPlayer;
        }
        
    }

    IEnumerator AutoDestroyingToilet()
    {
        yield return new WaitForSeconds(toiletDuration);
        isCurrentlyUsed = false;
        toilet.SetActive(false);
        autoDestroyingToilet = null;
    }

    /// <summary>
    /// Bounces a rejected ball toward the current camera and destroys it 1.5 seconds later. The
    /// flap animation plays only while the toilet is up.
    /// </summary>
    void BlockSecondBall(BallInfo ball)
    {
        Camera camera = PlayerInfo.GetPlayer().cameraController.camera; 
        if(autoDestroyingToilet != null)
        {
            animator.Play("ToiletteKlappe|AbwehrToiletFlap");
        }  

        ball.GetComponent<TrailRenderer>().enabled = false;
        ball.transform.rotation = Quaternion.Euler(0, 0, 0);
        Rigidbody ballBody = ball.GetComponent<Rigidbody>();
        ballBody.isKinematic = false;
        // The impulse is 1.33 upward, and on x and z it is the horizontal offset to the camera
        // divided by 2.33. For example, a camera 7 units away on x gives about 3 on x.
        ballBody.AddForce(new Vector3((camera.transform.position.x - transform.position.x)/2.33f, 1.33f, (camera.transform.position.z - transform.position.z)/2.33f), ForceMode.Impulse);
        StartCoroutine( DestroyingBall(ball) );
    }

    private void PlayHit(BallInfo ball)
    {
        // Runs before RunningAnimation subtracts the point. A default hit on a stand at score 1
        // therefore shows no hit sprite, because that stand is about to be knocked out and shows
        // the killed sprite instead.
        if(score > 1 || ball.ballKind == BallInfo.BallKind.Heart)
        {
            PlayScoreSpriteAnimation(hitSprite);
        }
    }

    private void PlayFail()
    {
        PlayScoreSpriteAnimation(failSprite);
    }

    private void RunAnimation(BallInfo ball)
    {
        StartCoroutine( RunningAnimation(ball) );
    }

    /// <summary>
    /// Detaches the ball's animator, destroys the ball, plays the matching shot animation on both
    /// the ball and the stand, and shows the result sprite after 0.5 or 0.75 seconds.
    /// </summary>
    IEnumerator RunningAnimation(BallInfo ball)
    {
        ball.GetComponent<TrailRenderer>().enabled = false;
        Animator ballAnimator = ball.GetComponentInChildren<Animator>();
        ballAnimator.transform.SetParent(animationParent);
        ballAnimator.enabled = true;
        
        // The shooter is read before the ball is destroyed, because SetScore needs it at the end.
        Player player = ball.shooter;
        Destroy(ball.gameObject);
        switch (ball.state)
        {
            case PowerBar.State.Direct:
                ballAnimator.Play("BasketBallDirectShot");
                animator.Play("ArmatureActionDirectShot");

                yield return new WaitForSeconds(0.5f);
                PlayHit(ball);
                break;

            case PowerBar.State.Hit:
                ballAnimator.Play("BasketBall|BasketBallSuccess");
                animator.Play("Armature|ArmatureStaenderAniSuccess");
                
                yield return new WaitForSeconds(0.75f);

                PlayHit(ball);
                break;

            case PowerBar.State.Fail:
                ballAnimator.Play("BasketBallFailureOrg\u0013");
                animator.Play("Armature|ArmatureStaenderAniFailure");
                yield return new WaitForSeconds(0.75f);

                PlayFail();

                break;
        }
        Destroy(ballAnimator.gameObject);

        // The stand is released before SetScore, so a knock-out inside SetScore can lock it again
        // through KillPlayer.
        isCurrentlyUsed = false;
        
        // Only successful default balls cost a point. Heart balls added their points in
        // OnBallEnter, and a dead stand is not changed again.
        if(ball.ballKind == BallInfo.BallKind.Default  &&  ball.state != PowerBar.State.Fail  &&  !isDead)
        {
            SetScore(player, score - 1);
        }
    }


    /// <summary>
    /// Iterates all of the game's competitors. The start-sprite coroutines run on this object even
    /// though they toggle other competitors' sprites.
    /// </summary>
    private void DistributePoints(Player player)
    {
        foreach(BasketballCompetitor competitor in game.competitors)
        {
            if(!competitor.isDead)
            {
                if(competitor.player == player)
                {
                    competitor.killCounter++;
                    competitor.score += 3;
                    PlayScoreSpriteAnimation(competitor.threeUpSprite);
                }
                else
                {
                    competitor.score += 1;
                    PlayScoreSpriteAnimation(competitor.oneUpSprite);
                }
            }   
        }
    }

    /// <summary>
    /// Raising game.killedPlayerCount lowers the number of balls the game keeps in play. The stand,
    /// basket and net are swapped for deadStand.
    /// </summary>
    private void KillPlayer()
    {
        isCurrentlyUsed = true;
        game.killedPlayerCount++;
        
        PlayScoreSpriteAnimation(killedSprite);
        stand.SetActive(false);
        basket.SetActive(false);
        net.SetActive(false);
        deadStand.SetActive(true);
        // If the player has BasketballInput, the player object is destroyed, and its last child
        // has its SphereCollider disabled and is detached from it. Otherwise the score list is
        // rebuilt if the game has a text for it.
        if(player.GetComponent<BasketballInput>())
        {
            Destroy(player.gameObject);
            player.transform.GetChild(player.transform.childCount - 1).GetComponent<SphereCollider>().enabled = false;
            player.transform.GetChild(player.transform.childCount - 1).parent = null;
        }
        else if(game.scoreListText)
        {
           game.MakeScoreList();
        }
        Destroy(sizeTrigger);
        StartCoroutine(MoveTargetToDeadPoint());
    }


    void PlayScoreSpriteAnimation(GameObject spriteAction)
    {
        StartCoroutine(PlayingScoreSpriteAnimation(spriteAction));
    }

    /// <summary>
    /// If this is called again for the same sprite within 0.75 seconds, the earlier coroutine still
    /// hides the sprite at its own deadline.
    /// </summary>
    IEnumerator PlayingScoreSpriteAnimation(GameObject spriteAction)
    {
        spriteAction.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        spriteAction.SetActive(false);
    }

    IEnumerator MoveTargetToDeadPoint()
    {
        yield return new WaitForSeconds(5);
        target.localPosition = new Vector3(1.171f, -0.340f, 16.088f);
    }

    /// <summary>
    /// Hides the trail at once and removes the ball after 1.5 seconds, which gives the bounce time
    /// to show.
    /// </summary>
    IEnumerator DestroyingBall(BallInfo ball)
    {
        ball.GetComponent<TrailRenderer>().enabled = false;
        yield return new WaitForSeconds(1.5f);
        Destroy(ball.gameObject);
    }
}
