/*
 * Runs a cube boss fight as a state machine that advances when the layer-0 Animator clip finishes,
 * with a byte health pool split evenly across phases. Each phase fires a missile volley and glides
 * the parent to a random spot, repeating until the phase's position count runs out. It then moves
 * down, sweeps the laser while rotating, moves up and starts over. Update advances states, and
 * FixedUpdate performs each glide and then calls the Start method for the pending state. Damage
 * counts only during the laser sweep or the Damage clip, and public methods at the end drive
 * emission, laser shrinking and particles.
 */
using System;
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public sealed class CubeFight : Entity
{
    /// <summary>
    /// Hits per phase; Awake multiplies it by the phase count to size the byte health pool, so keep
    /// the product at or below 255 or the cast wraps.
    /// </summary>
    [SerializeField]
    private byte hitsPerPhase = 3;
    /// <summary>
    /// Radius of the horizontal circle around the start position from which random move goals are
    /// drawn.
    /// </summary>
    [SerializeField]
    private float radius = 5f;
    [SerializeField]
    private float moveSpeed = 5f;
    /// <summary>
    /// Horizontal gap the move goal keeps from the player; it is applied after minimumMoveDistance,
    /// so it wins when the two conflict.
    /// </summary>
    [SerializeField]
    private float minimumPlayerDistance = 5f;
    /// <summary>
    /// Minimum horizontal distance a random move must cover from the current position.
    /// </summary>
    [SerializeField]
    private float minimumMoveDistance = 5f;

    /// <summary>
    /// Only its X scale is written, as the fraction of health left.
    /// </summary>
    [SerializeField]
    private RectTransform healthBar;
    [SerializeField]
    private CanvasGroupFader healthFader;
    [SerializeField]
    private Animator animator;

    // Events
    [SerializeField]
    private UltEvent hitEvent;
    /// <summary>
    /// Invoked on each hit that lowers health; hitEvent fires instead on the hit that ends a phase.
    /// </summary>
    [SerializeField]
    private UltEvent eachHitEvent;
    /// <summary>
    /// Invoked after the last phase's final hit, once the parent object has been deactivated.
    /// </summary>
    [SerializeField]
    private UltEvent defeatEvent;

    [SerializeField]
    private UltEvent onShootLaser;
    [SerializeField]
    private UltEvent onShootMissile;
    [SerializeField]
    private UltEvent onStartShootingMissiles;
    [SerializeField]
    private UltEvent onStartMoving;
    [SerializeField]
    private UltEvent onMoveUp;
    [SerializeField]
    private UltEvent onMoveDown;


    /// <summary>
    /// Settings shared by every phase: spawned objects, the laser and wind objects toggled on and
    /// off, and Animator speed parameters.
    /// </summary>
    [Serializable]
    private struct FightSettings
    {
        public GameObject missile;
        public Transform missileMuzzle;
        public GameObject laser;
        public GameObject wind;

        /// <summary>
        /// Written to the Animator's moveDownSpeed float before MoveDown plays; the up and rotate
        /// speeds feed their own parameters the same way.
        /// </summary>
        public float moveDownSpeed;
        public float moveUpSpeed;

        public float rotateSpeed;
    }

    /// <summary>
    /// Per-phase tuning, read through currentPhase.
    /// </summary>
    [Serializable]
    private struct PhaseSettings
    {
        public float secondsBetweenMissiles;
        /// <summary>
        /// Missiles fired in one volley from a single position.
        /// </summary>
        public int missiles;
        /// <summary>
        /// Volleys, each from a fresh random position, fired before the boss moves down to the
        /// laser.
        /// </summary>
        public int positions;

        public float missileShootForce;
        /// <summary>
        /// Length limit of a random impulse added to each missile's aimed shot force.
        /// </summary>
        public float missileRnadomForce;
    }

    [SerializeField]
    private FightSettings fightSettings;

    [SerializeField]
    private PhaseSettings[] phases;

    /// <summary>
    /// Current step; during a random glide it holds the step FixedUpdate starts on arrival.
    /// </summary>
    private State state;
    /// <summary>
    /// True while the parent glides toward goalPosition; damage is ignored and the state's Start
    /// method waits until it clears.
    /// </summary>
    private bool moveRandom;
    /// <summary>
    /// Index into phases; after the last phase it equals phases.Length, so currentPhase must not be
    /// read then.
    /// </summary>
    private byte phase;
    private byte health;

    private PhaseSettings currentPhase => this.phases[this.phase];
    /// <summary>
    /// Set each Update when the layer-0 clip's normalized time reaches 1, one full play of the
    /// clip.
    /// </summary>
    private bool isFinished;
    /// <summary>
    /// Handle to the running volley coroutine, so that a new volley first stops the old one.
    /// </summary>
    private Coroutine shooting;
    private AnimatorStateInfo animInfo;
    /// <summary>
    /// Volleys left in the current missile stage; StartFight and StartMoveUp refill it from
    /// positions, and ShootingMissiles counts it down.
    /// </summary>
    private int missilePositions;

    private Vector3 startPosition;
    private Vector3 goalPosition;

    [SerializeField]
    private GameObject[] damageParticlesObject;
    [SerializeField]
    private MeshRenderer[] cubes;
    int counter;
    /// <summary>
    /// Completed Damage-to-OnDamage cycles in the current laser sweep; the third ends the sweep
    /// early.
    /// </summary>
    int damageCounter;
    float rotationTime;
    /// <summary>
    /// Normalized time of the Damage clip when a hit interrupted it, used as the CrossFade offset
    /// so Damage resumes there; zero when entering from the laser.
    /// </summary>
    float damageTime;
    /// <summary>
    /// Emission level restored after each Blink; raised by 0.3 per IncreaseEmission and zeroed when
    /// DecreaseEmission finishes.
    /// </summary>
    float emission=0f;

    private enum State
    {
        Idle,
        ShootMissile,
        MoveDown,
        MoveUp,
        ShootLaser,
        Hit,
        OnDamage,
        Damage,
        Vibrate,
    }

    private void Awake()
    {
        base.Awake();
        // FixedUpdate moves the parent rather than this object, so the parent's position anchors
        // every random move.
        this.startPosition = this.goalPosition = this.transform.parent.position;

        // Example: 3 hits per phase and 3 phases start health at 9.
        health = (byte)(this.hitsPerPhase * this.phases.Length);
    }

    /// <summary>
    /// Pushes original straight away from other on the XZ plane until they are distance apart,
    /// keeping original's height. Points already that far apart are returned unchanged. Example:
    /// original (0,0,0), other (3,0,0) and distance 5 give delta length 3, scaled by 2/3 to
    /// (2,0,0), so the result is (-2,0,0), 5 away from other.
    /// </summary>
    private static Vector3 MakeHorizontalDistance(Vector3 original, Vector3 other, float distance)
    {
        var delta = other - original;
        delta.y = 0;

        var deltaMagnitude = delta.magnitude;
        if (deltaMagnitude >= distance)
            return original;

        delta *= (distance - deltaMagnitude) / deltaMagnitude;

        return original - delta;
    }

    /// <summary>
    /// Begins a glide and records the step to start on arrival; wind is on only when that step is a
    /// vertical move.
    /// </summary>
    private void StartMoveRandom(State next)
    {
        this.StartMoveRandom();

        this.state = next;
        switch (next)
        {
            case State.ShootMissile:
            case State.ShootLaser:

                this.fightSettings.wind.SetActive(false);

                break;

            case State.MoveUp:
            case State.MoveDown:

                this.fightSettings.wind.SetActive(true);

                break;
        }
    }

    private void StartMoveRandom()
    {
        // Uniform random point within radius, laid onto the XZ plane.
        var random = Random.insideUnitCircle * this.radius;

        var randomHorizotal = new Vector3(random.x, 0, random.y);

        this.goalPosition = this.startPosition + randomHorizotal;
        // The player push comes last, so it can undo the minimum move distance.
        this.goalPosition = MakeHorizontalDistance(this.goalPosition, this.transform.position, this.minimumMoveDistance);

        var player = PlayerInfo.GetMainPlayer();

        this.goalPosition = MakeHorizontalDistance(this.goalPosition, player.center.position, this.minimumPlayerDistance);

        this.onStartMoving.Invoke();

        this.moveRandom = true;
    }

    private void Start()
    {
        // Shows the health bar and opens the first phase without a glide.
        this.healthFader.shown = true;

        this.StartFight(false);
    }

    private void StartMoveDown()
    {
        this.animator.SetFloat("moveDownSpeed", this.fightSettings.moveDownSpeed);

        this.animator.Play("MoveDown");

        this.fightSettings.wind.SetActive(true);

        this.onMoveDown.Invoke();

        this.state = State.MoveDown;
    }

    private void StartMoveUp()
    {
        this.animator.SetFloat("moveUpSpeed", this.fightSettings.moveUpSpeed);

        this.animator.Play("MoveUp");

        this.fightSettings.wind.SetActive(true);

        this.onMoveUp.Invoke();

        this.state = State.MoveUp;

        // Refills the volley count for the missile stage that follows this climb.
        this.missilePositions = this.currentPhase.positions;
    }





    /// <summary>
    /// Restarts Rotate from time zero so isFinished tracks a fresh sweep; the laser stays on until
    /// Rotate ends, a hit ends the phase or the third damage cycle ends.
    /// </summary>
    private void StartShootLaser()
    {
        this.animator.SetFloat("rotateSpeed", this.fightSettings.rotateSpeed);

        this.animator.Play("Rotate", -1, 0f);

        this.fightSettings.laser.SetActive(true);

        this.onShootLaser.Invoke();

        this.state = State.ShootLaser;
    }

    private void StartShootMissile()
    {
        // Stops an earlier volley so that two coroutines never count down missilePositions
        // together.
        if (this.shooting != null)
            StopCoroutine(this.shooting);
        this.shooting = StartCoroutine(this.ShootingMissiles(this.currentPhase.missiles));

        this.animator.Play("Idle");

        this.onStartShootingMissiles.Invoke();

        this.state = State.ShootMissile;
    }

    private void Update()
    {
        // Read once per frame and shared with Damage, which takes normalizedTime from it.
        animInfo = this.animator.GetCurrentAnimatorStateInfo(0);
       
        isFinished = this.animInfo.normalizedTime >= 1f;

        switch (this.state)
        {
          

            case State.OnDamage:


                if (this.animInfo.IsName("OnDamage") && this.isFinished)
                {
                    // After three damage cycles in one sweep the laser shuts off and the boss
                    // climbs; otherwise Rotate resumes and the sweep continues.
                    if (++damageCounter  >= 3)                        {
                        fightSettings.laser.SetActive(false);
                        this.StartMoveUp();
                    }
                    else {
                        this.animator.Play("Rotate");
                        state = State.ShootLaser;
                    }
                    

                }
                break;
            

            case State.Vibrate:
                if ((this.animInfo.IsName("Vibrate") || this.animInfo.IsName("Vibrate2")) && this.isFinished)
                {
                    // Crossfades back into Damage at the saved offset, so repeated hits during
                    // Damage continue it instead of restarting it.
                    this.animator.CrossFade("Damage", 0.2f,0,this.damageTime);
                    this.state = State.Damage;
                }
                break;

            case State.Damage:
                if (this.animInfo.IsName("Damage") && this.isFinished)
                {
                    this.animator.Play("OnDamage");
                    this.state = State.OnDamage;
                }
                break;

            case State.Hit:
                {
                    // Held while Fight waits before the next phase; clearing the counter gives
                    // that phase's laser a fresh three cycles.
                    this.damageCounter = 0;
                    break;
                }
            case State.Idle:
                {
                    // Replays Idle only while the clip sits at exactly time zero.
                    if (this.animInfo.normalizedTime == 0f)
                        this.animator.Play("Idle");
                    break;
                }
            case State.MoveDown:
                if (this.animInfo.IsName("MoveDown") && this.isFinished)
                {
                    this.StartShootLaser();
                }
                break;

            case State.ShootLaser:
                if (this.animInfo.IsName("Rotate") && this.isFinished)
                {
                    this.StartMoveUp();
                }
                break;
            
            // Volley progress is driven by the ShootingMissiles coroutine, not by Update.
            case State.ShootMissile:

                break;

            case State.MoveUp:

                this.damageCounter = 0;

                if (this.animInfo.IsName("MoveUp") && this.isFinished)
                {
                    this.fightSettings.wind.SetActive(false);

                    // Reaching the top starts the next volley at once, without a glide.
                    this.StartShootMissile();
                }
                break;
        }
    }

    private void FixedUpdate()
    {
        if (this.moveRandom)
        {
            // Speed is in units per second scaled by the fixed step; the exact equality check
            // works because MoveTowards lands on the goal once it is within one step.
            this.transform.parent.position = Vector3.MoveTowards(this.transform.parent.position, this.goalPosition, this.moveSpeed * Time.fixedDeltaTime);
            if (this.transform.parent.position != this.goalPosition)
                return;

            this.moveRandom = false;
            // The pending state picks which Start method runs on arrival.
            switch (this.state)
            {
                case State.ShootMissile:

                    this.StartShootMissile();

                    break;

                case State.ShootLaser:

                    this.StartShootLaser();

                    break;

                case State.MoveUp:

                    this.StartMoveUp();

                    break;

                case State.MoveDown:

                    this.StartMoveDown();

                    break;
            }
        }
        else if (this.state == State.ShootMissile)
        {
            var player = PlayerInfo.GetMainPlayer();
            // Turns the boss toward the player while it fires, with a 180-degree offset.
            Utilities.LookPosition(this.transform, player.transform.position, offsetAngle: 180, useMaxRotation: false);
        }
    }

    private void RefreshHealthBar()
    {
        // Example: 6 of 9 health sets the X scale to about 0.667.
        this.healthBar.localScale = new Vector3(this.health / (float)(this.phases.Length * this.hitsPerPhase), 1f, 1f);
    }

    /// <summary>
    /// The bound is the health the later phases own. With 3 phases of 3 hits, phase 0 has bound 6,
    /// so hits take health from 9 to 6. The next hit finds health at the bound and triggers Hit and
    /// the next phase.
    /// </summary>
    public sealed override void Damage(Entity attacker, Attacker.Data data)
    {
        if (this.moveRandom)
            return;

        if (this.state == State.Damage)
        {
            
            // Plays five randomly chosen particle groups, which may repeat.
            for (uint i=0;i<5;i++)
            {
                // Particulas de daño 
                foreach (var particle in Utilities.RandomElement(this.damageParticlesObject).GetComponentsInChildren<ParticleSystem>())
                    particle.Play();
            }

            this.state = State.Vibrate;
            this.animator.Play(++counter % 2 == 1 ? "Vibrate" : "Vibrate");
            // Saves how far Damage had played, so the crossfade in Update can resume it.
            this.damageTime = animInfo.normalizedTime;
            var healthBound = ((this.phases.Length - (this.phase + 1)) * this.hitsPerPhase);
            if (this.health <= healthBound)
            {
                this.state = State.Hit;
                this.animator.Play("Hit");

                this.hitEvent.Invoke();

                this.fightSettings.laser.SetActive(false);

                if (this.health <= 0)
                    this.healthFader.shown = false;

                // Stepping past the last index ends the fight: the parent is deactivated and
                // defeatEvent fires. Otherwise StartFight opens the next phase after its wind
                // delay.
                if (++this.phase < this.phases.Length)
                    this.StartFight(true);
                else
                {
                    this.healthFader.shown = false;
                    this.transform.parent.gameObject.SetActive(false);
                    this.fightSettings.wind.SetActive(false);
                    
                    this.defeatEvent.Invoke();
                }

            }
            else
            {
                this.health--;
                this.eachHitEvent.Invoke();
                this.RefreshHealthBar();
            }


        }
        else if (this.state == State.ShootLaser)
        {
            
            var healthBound = ((this.phases.Length - (this.phase + 1)) * this.hitsPerPhase);


            if (this.health > healthBound)
            {
                this.health--;
                this.eachHitEvent.Invoke();
                this.RefreshHealthBar();
                // Particulas de daño 
                foreach (var particlesObject in this.damageParticlesObject)
                {
                    foreach (var particle in particlesObject.GetComponentsInChildren<ParticleSystem>())
                        particle.Play();
                }
                rotationTime = animInfo.normalizedTime;
                // Entering from the laser, Damage starts from its beginning.
                this.damageTime = 0f;
                this.animator.Play(++counter % 2 == 1 ? "Vibrate" : "Vibrate");
                this.state = State.Vibrate;
            }
            else
            {
                this.state = State.Hit;
                this.animator.Play("Hit");

                this.hitEvent.Invoke();

                this.fightSettings.laser.SetActive(false);

                if (++this.phase < this.phases.Length)
                    this.StartFight(true);
                else
                {
                    this.healthFader.shown = false;
                    this.transform.parent.gameObject.SetActive(false);
                    this.fightSettings.wind.SetActive(false);

                    this.defeatEvent.Invoke();
                }
            }

        }

    }

    /// <summary>
    /// Loads the phase's volley count, then runs Fight, which keeps wind on for three seconds;
    /// restart makes the first volley wait for a glide.
    /// </summary>
    private void StartFight(bool restart)
    {
        var phase = this.currentPhase;

        this.missilePositions = phase.positions;

        this.StartCoroutine(this.Fight(restart));
    }

    #region SHOOT_MISSILES
    private void InstantiateMissile()
    {
        // Aims at whatever the muzzle points at, or at a point 75 units ahead if the ray hits
        // nothing.
        var ray = new Ray(this.fightSettings.missileMuzzle.position, this.fightSettings.missileMuzzle.forward);

        var direction =
            (Physics.Raycast(ray, out var hit) ?
                hit.point :
                ray.GetPoint(75)) -
            this.fightSettings.missileMuzzle.position;

        var missile = Instantiate(this.fightSettings.missile, this.fightSettings.missileMuzzle.position, Quaternion.identity);
        missile.transform.forward = direction.normalized;

        var cubePhase = this.currentPhase;

        // The prefab needs a Rigidbody; the impulse is the aimed force plus a random vector up to
        // missileRnadomForce long.
        missile.GetComponent<Rigidbody>().AddForce(
            direction.normalized * cubePhase.missileShootForce + Random.insideUnitSphere * cubePhase.missileRnadomForce,
            ForceMode.Impulse
            );
    }

    private IEnumerator Fight(bool restart)
    {
        this.fightSettings.wind.SetActive(true);
        yield return new WaitForSeconds(3);
        this.fightSettings.wind.SetActive(false);

        if (restart)
            this.StartMoveRandom(State.ShootMissile);
        else
            this.StartShootMissile();
    }

    private IEnumerator ShootingMissiles(int missileCount)
    {
        // Created once and reused, so secondsBetweenMissiles is read when the volley starts; the
        // wait also follows the last shot, before the glide.
        var shotWaiter = new WaitForSeconds(this.currentPhase.secondsBetweenMissiles);

        while (missileCount > 0)
        {
            this.InstantiateMissile();
            this.onShootMissile.Invoke();

            missileCount--;

            yield return shotWaiter;
        }

        UnityEngine.Debug.Log($"{missileCount} {this.missilePositions}");

        // Example: positions 3 gives volley, glide, volley, glide, volley, then a glide into
        // MoveDown. The count must start at one or more to reach zero here.
        if (--this.missilePositions == 0)
            this.StartMoveRandom(State.MoveDown);
        else
            this.StartMoveRandom(State.ShootMissile);
    }
    #endregion

    //Cubo
    public void ChangeEmissionToZero() {
        
        // Each cube fades on its own coroutine.
        foreach (var item in cubes){
            StartCoroutine(DecreaseEmission(item));
        }
        
    }

    // decrease emission
    private IEnumerator DecreaseEmission(MeshRenderer cube){


        // Subtracts 0.3 per fixed step until the value is no longer positive, so it can end below
        // zero: 1 goes to 0.7, 0.4, 0.1 and then -0.2.
        while (cube.material.GetFloat(ShaderID.noRegion.emission) > 0){
            cube.material.SetFloat(ShaderID.noRegion.emission, cube.material.GetFloat(ShaderID.noRegion.emission) - ((0.3f) ));

            yield return Utilities.yieldFixedUpdate;
        }
        emission = 0;


    }

    public void MissleScale() {
        StartCoroutine(ScalingMissile());
    }

    private IEnumerator ScalingMissile()
    {
        // Needs at least four active CubeLaser children, because inactive ones are not returned
        // and the code indexes 0 to 3.
        CubeLaser[] lasers = fightSettings.laser.GetComponentsInChildren<CubeLaser>();

        lasers[0].distance = 20;
        lasers[1].distance = 20;
        lasers[2].distance = 20;
        lasers[3].distance = 20;

        // Over 60 frames, ten steps of 1 take the distance from 20 to 10, then fifty steps of 0.2
        // take it to about zero.
        for (int i = 0; i < 60; i++)
        {
            if (i < 10)
            {
                lasers[0].distance -= 1 ;
                lasers[1].distance -= 1;
                lasers[2].distance -= 1;
                lasers[3].distance -= 1;
            }
            else {
                lasers[0].distance -= 0.2f;
                lasers[1].distance -= 0.2f;
                lasers[2].distance -= 0.2f;
                lasers[3].distance -= 0.2f;

            }
            yield return new WaitForEndOfFrame();

        }
        fightSettings.laser.SetActive(false);

        // Restores full range for the next time the laser object is enabled.
        lasers[0].distance = 200;
        lasers[1].distance = 200;
        lasers[2].distance = 200;
        lasers[3].distance = 200;

    }

    // Explosion Particles
    public void Explosion() {
        foreach (var particlesObject in this.damageParticlesObject)
        {
            foreach (var particle in particlesObject.GetComponentsInChildren<ParticleSystem>())
                particle.Play();
        }
    }
    // increase emission
    public void IncreaseEmission() {
        // Each call raises the level the cubes settle at after the flash.
        emission += 0.3f;
        StartCoroutine(Blink());
    }
    // blink
    private IEnumerator Blink() {
        foreach (var item in cubes)
        {
            // Flash: full emission and inverted contrast for 0.1 seconds, then back to the stored
            // level.
            item.material.SetFloat(ShaderID.noRegion.emission, 1f);
            item.material.SetFloat(ShaderID.noRegion.contrast, -1f);

        }

        yield return new WaitForSeconds(0.1f);

        foreach (var item in cubes)
        {
            item.material.SetFloat(ShaderID.noRegion.emission, emission);
            item.material.SetFloat(ShaderID.noRegion.contrast, 0f);

        }
    }

}
