/*
 * Handles a basket stand in the city rally. When a ParabolaShooter enters its trigger, the stand
 * destroys the shot's cached bar and runs an animation coroutine on the ball. A green shot plays
 * the direct or success clips and shows the first score sprite, then sinks the whole root object
 * and destroys it. A shot that is not green plays the failure clips, shows the second score sprite
 * and replaces the controller's current target with a fresh copy of targets[counter].
 */
using System.Collections;
using UnityEngine;

public sealed class BasketInvestigatorStadtRally: MonoBehaviour
{
  [SerializeField] private Animator thisAnimatorStaender = null;
  [SerializeField] private GameObject scoreSprites = null;

  private Animator animatorBall = null;
  private GameObject ball = null;
  private StadtRallyController stadtRallyController = null;
  
  private void Awake()
  {
    // Needs an active scene object named StadtRallyController that carries that component.
    this.stadtRallyController = GameObject.Find("StadtRallyController").GetComponent<StadtRallyController>();
  }

  private void OnTriggerEnter(Collider col)
  {
    ParabolaShooter parab = col.GetComponent<ParabolaShooter>();
    if (!parab) { return; }
    if (parab.cacheBar) { Destroy(parab.cacheBar.gameObject); }
    this.ball = col.gameObject;
    StartCoroutine(RunAnimation(ball));
  }

  private IEnumerator RunAnimation(GameObject ball)
  {
    this.animatorBall = ball.GetComponent<Animator>();
    // The trail is switched off and the ball's Animator switched on before its clips play.
    ball.GetComponent<TrailRenderer>().enabled = false;
    ball.GetComponent<Animator>().enabled = true;

    if (ball.GetComponent<ParabolaShooter>().isGreen)
    {
      if (ball.GetComponent<ParabolaShooter>().isDirect)
      {
        this.animatorBall.Play("BasketBallDirectShot");
        this.thisAnimatorStaender.Play("ArmatureActionDirectShot");
        // A direct shot waits 0.5 seconds here and a plain success waits 0.75 seconds, before the
        // shared score display.
        yield return new WaitForSeconds(.5f);
      }
      else
      {
        this.animatorBall.Play("BasketBall|BasketBallSuccess");
        this.thisAnimatorStaender.Play("Armature|ArmatureStaenderAniSuccess");
        yield return new WaitForSeconds(.75f);
      }

      scoreSprites.transform.GetChild(0).gameObject.SetActive(true);
      // The ball is only hidden, not destroyed.
      ball.GetComponent<MeshRenderer>().enabled = false;
      yield return new WaitForSeconds(.75f);
      scoreSprites.transform.GetChild(0).gameObject.SetActive(false);

      // Sinks the root for about 0.5 seconds at 8 units per second, roughly 4 units down, before
      // destroying it.
      float counter = .5f;
      while (counter >= 0f)
      {
        counter -= Time.deltaTime;
        this.transform.root.position -= Vector3.up * Time.deltaTime * 8f;
        yield return null;
      }
      Destroy(this.transform.root.gameObject);
    }

    if (!ball.GetComponent<ParabolaShooter>().isGreen)
    {
      this.animatorBall.Play("BasketBallFailureOrg\u0013");
      this.thisAnimatorStaender.Play("Armature|ArmatureStaenderAniFailure");
      yield return new WaitForSeconds(.75f);

      ball.GetComponent<MeshRenderer>().enabled = false;
      scoreSprites.transform.GetChild(1).gameObject.SetActive(true);
      yield return new WaitForSeconds(.75f);
      
      // The same targets[counter] entry is recreated at its original pose, so a miss repeats the
      // current target.
      Destroy(this.stadtRallyController.actualTarget.gameObject);
      this.stadtRallyController.actualTarget = Instantiate(stadtRallyController.targets[stadtRallyController.counter],
        stadtRallyController.targets[stadtRallyController.counter].transform.position, 
          stadtRallyController.targets[stadtRallyController.counter].transform.rotation);
    }
  }
}
