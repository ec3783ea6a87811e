/*
 * Runs a four-phase boss fight as a state machine that Update moves on whenever the matching clip
 * on animator layer 0 finishes. StartFight waits three seconds and enters ShootMissile;
 * FixedUpdate then keeps the ship facing the main player and starts a missile volley that ends in
 * MoveDown. The descent leads to ShootLaser, and a finished laser rotation leads to MoveUp and
 * back to missiles. Hits count only while the laser rotates or the Damage clip plays, and falling
 * to the current phase's health threshold parks the machine in Hit. PlayCutscene then moves to the
 * next phase, and StartFight restarts the cycle.
 */
using System;
using System.Collections;
using UltEvents;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

    public sealed class Mothership : Entity
    {
        /// <summary>
        /// Inspector-grouped references and tuning for the attack cycle: the enemy groups waited on
        /// per phase, the fragments dropped per phase, the missile prefab and muzzle, the laser
        /// object, animation speeds and volley settings.
        /// </summary>
        [Serializable]
        private struct FightSettings
        {
            public Player[] quadropus, stoneguy, leggedTv;
            public GameObject[] fragments;
            public GameObject missile;
            public Transform missileMuzzle;
            public GameObject laser;
            public float moveDownSpeed;
            public float moveUpSpeed;
            public float rotateSpeed;
            public float missileShootForce;
            public float secondsBetweenMissiles;
            public int missiles;
        }

        public enum Phase
        {
            One,
            Two,
            Three,
            Four
        }

        [SerializeField]
        private byte hitsPerPhase = 3;
        [SerializeField]
        private Phase phase;
        [SerializeField]
        private RectTransform healthBar;
        [SerializeField]
        private CanvasGroupFader healthFader;
        [SerializeField]
        private UltEvent onStartFight;
        
        private float rotationTime;
        /// <summary>
        /// Normalized time the Damage clip starts from when the Vibrate state hands over to it;
        /// Damage sets it before each Vibrate.
        /// </summary>
        private float damageTime;
        /// <summary>
        /// Starts at 4 * hitsPerPhase in Awake and drops by one per accepted hit; RefreshHealthBar
        /// turns it into the bar width.
        /// </summary>
        private byte health;
        
        /// <summary>
        /// Starts at Idle, the first enum value, so Update does nothing but replay Idle until
        /// StartFight's delay ends.
        /// </summary>
        private State state;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private UltEvent[] cutscenes;
        [SerializeField]
        private UltEvent hitEvent;
        [SerializeField]
        private UltEvent eachHitEvent;
        [SerializeField]
        private UltEvent onShootLaser;
        [SerializeField]
        private UltEvent onShootMissile;
        [SerializeField]
        private UltEvent onMoveUp;
        [SerializeField]
        private UltEvent onMoveDown;
        
        [SerializeField]
        private GameObject[] damageParticlesObject;
        private ParticleSystem[] damageParticles;
        
        [SerializeField]
        private MeshRenderer[] cubes;
        /// <summary>
        /// Emission level Blink restores after each flash; IncreaseEmission raises it by 0.3 and
        /// DecreaseEmission sets it back to 0.
        /// </summary>
        private float emission;

        /// <summary>
        /// Its lowest bit picks between the two vibrate clips, so consecutive hits alternate
        /// Vibrate and Vibrate2.
        /// </summary>
        private int counter;
        /// <summary>
        /// Counts finished OnDamage clips during one laser pass; the third one ends the pass, and
        /// MoveUp and Hit reset it.
        /// </summary>
        private int damageCounter;

        [SerializeField]
        private FightSettings fightSettings;

        [SerializeField]
        private Transform[] transformsPhase2;
        [SerializeField]
        private Transform[] transformsPhase3;
        [SerializeField]
        private Transform[] transformsPhase4;
        
        /// <summary>
        /// Shared by the laser and missile phases to run each phase's setup once: ShootLaser and
        /// FixedUpdate set it, and leaving the laser, reaching Hit or ending a volley clears it.
        /// </summary>
        private bool isShooting;
        /// <summary>
        /// Keeps MoveDown and MoveUp from replaying their clip and events every frame; cleared when
        /// the move finishes.
        /// </summary>
        private bool isMoving;
        private bool isFinished;
        /// <summary>
        /// Handle to the running missile volley, kept so a new volley can stop the previous one.
        /// </summary>
        private Coroutine shooting;
        
        private AnimatorStateInfo animInfo;
        /// <summary>
        /// Every CubeLaser under the laser object, filled once in Awake so ScalingMissile can set
        /// all their distances.
        /// </summary>
        private CubeLaser[] lasers;
        private void Awake()
        {
            // Awake here hides the base method, so the Entity setup runs only through this
            // explicit call.
            base.Awake();
            lasers = fightSettings.laser.GetComponentsInChildren<CubeLaser>();
            // The product is computed as an int and cast to byte, so hitsPerPhase above 63 wraps
            // around; with 3 the boss starts at 12.
            health = (byte)(hitsPerPhase * 4);
        }

        /// <summary>
        /// The attack cycle runs ShootMissile, MoveDown, ShootLaser, MoveUp and back to
        /// ShootMissile; Vibrate, Damage and OnDamage form the reaction to hits, and Hit ends a
        /// phase.
        /// </summary>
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
            Vibrate
        }

        private void Update()
        {
            // Sampled once before the switch, so any Play call made below is not seen by the
            // checks until the next frame.
            animInfo = animator.GetCurrentAnimatorStateInfo(0);
            // For a looping clip normalizedTime keeps growing past 1, so the flag stays true once
            // the first loop ends.
            isFinished = animInfo.normalizedTime >= 1;

            switch (state)
            {
                case State.OnDamage:
                    // Each finished OnDamage clip either returns to the laser rotation or, on the
                    // third, ends the laser pass early.
                    if (animInfo.IsName("OnDamage") && isFinished)
                    {
                        // Pre-increment means the third finished clip gives 3 and leaves for
                        // MoveUp, while the first two replay Rotate.
                        if (++damageCounter >= 3)
                        {
                            isShooting = false;
                            fightSettings.laser.SetActive(false);
                            state = State.MoveUp;
                            return;
                        }
                        
                        // isShooting is still true here, so ShootLaser skips its setup and only
                        // waits for this Rotate clip to finish.
                        animator.Play("Rotate");
                        state = State.ShootLaser;
                    }
                    break;
                
                case State.Vibrate:
                    if ((animInfo.IsName("Vibrate") || animInfo.IsName("Vibrate2")) && isFinished)
                    {
                        // A zero-length crossfade jumps straight into Damage at damageTime instead
                        // of always starting it from the beginning.
                        animator.CrossFade("Damage", 0, 0, damageTime);
                        state = State.Damage;
                    }
                    break;
                
                case State.Damage:
                    if (animInfo.IsName("Damage") && isFinished)
                    {
                        animator.Play("OnDamage");
                        state = State.OnDamage;
                    }
                    break;
                
                case State.Hit:
                    // Hit has no exit in Update; the machine stays here until PlayCutscene or
                    // StartFight changes state.
                    damageCounter = 0;
                    break;
                
                case State.Idle:
                    if (animInfo.normalizedTime == 0)
                        animator.Play("Idle");
                    break;
                
                case State.MoveDown:
                    // The setup runs on the first MoveDown frame only; isMoving blocks it on later
                    // frames until the clip ends.
                    if (!isMoving)
                    {
                        animator.SetFloat("moveDownSpeed", fightSettings.moveDownSpeed);
                        animator.Play("MoveDown");
                        onMoveDown.Invoke();
                        isMoving = true;
                    }
                    
                    // animInfo was read before Play, so the name check keeps a clip finished in
                    // the previous state from ending the move at once.
                    if (animInfo.IsName("MoveDown") && isFinished)
                    {
                        isMoving = false;
                        state = State.ShootLaser;
                    }
                    break;
                
                case State.ShootLaser:
                    {
                        if (!isShooting)
                        {
                            animator.SetFloat("rotateSpeed", fightSettings.rotateSpeed);
                            animator.Play("Rotate");
                            fightSettings.laser.SetActive(true);
                            onShootLaser.Invoke();
                            
                            isShooting = true;
                        }

                        // Reaching the end of the rotation with fewer than three damage loops also
                        // ends the pass and sends the ship up.
                        if (animInfo.IsName("Rotate") && isFinished)
                        {
                            isShooting = false;
                            fightSettings.laser.SetActive(false);
                            state = State.MoveUp;
                        }
                        break;
                    }
                
                case State.MoveUp:
                    // Cleared on every MoveUp frame so the next laser pass again allows three
                    // OnDamage loops.
                    damageCounter = 0;
                    
                    if (!isMoving)
                    {
                        animator.SetFloat("moveUpSpeed", fightSettings.moveUpSpeed);
                        animator.Play("MoveUp");
                        onMoveUp.Invoke();
                        isMoving = true;
                    }

                    if (animInfo.IsName("MoveUp") && isFinished)
                    {
                        // isShooting was already cleared when the laser ended, so FixedUpdate
                        // starts a fresh volley on the next physics step.
                        state = State.ShootMissile;
                        isMoving = false;
                    }
                    break;
                
                case State.ShootMissile:
                    // Missile firing is handled in FixedUpdate and by the ShootingMissiles
                    // coroutine, which moves the state on.
                    break;
            }
        }

        private void FixedUpdate()
        {
            if (state == State.ShootMissile)
            {
                var player = PlayerInfo.GetMainPlayer();
                
                // Turns the ship toward the main player on every physics step for as long as the
                // volley lasts.
                Utilities.LookPosition(_myTransform, player.transform.position, 180);
                
                if (!isShooting)
                {
                    // Stops a leftover volley from this handle so it does not keep firing
                    // alongside the new one.
                    if (shooting != null)
                        StopCoroutine(shooting);
                    shooting = StartCoroutine(this.ShootingMissiles(fightSettings.missiles));
                    
                    animator.Play("Idle");
                    isShooting = true;
                }
            }
        }

        private void RefreshHealthBar()
        {
            // Width is health over full health: with hitsPerPhase 3 and health 9, the bar scales
            // to 9 / 12 = 0.75.
            healthBar.localScale = new Vector3((float)health / (4 * hitsPerPhase), 1f, 1f);
        }

        private void Vibrate()
        {
            state = State.Vibrate;
            // Post-increment tests the old value, so counts 0, 2, 4 play Vibrate and 1, 3, 5 play
            // Vibrate2.
            var anim = (counter++ & 1) == 0 ? "Vibrate" : "Vibrate2";
            animator.Play(anim);

            
        }

        private void PlayRandomParticles()
        {
            // The int overload of Random.Range excludes the upper bound, so any index is valid,
            // but the array must not be empty.
            var rndIndex = UnityEngine.Random.Range(0, damageParticlesObject.Length);
            
            var randomParticles = damageParticlesObject[rndIndex].GetComponentsInChildren<ParticleSystem>();
            foreach (var p in randomParticles)
                p.Play();
        }
        
        public sealed override void Damage(Entity attacker, Attacker.Data data)
        {
            // Hits are ignored while moving, firing missiles, vibrating, in OnDamage or in Hit.
            if (state != State.Damage && state != State.ShootLaser)
                return;
            if (state == State.Damage)
            {
                PlayRandomParticles();
                PlayRandomParticles();
                PlayRandomParticles();
                PlayRandomParticles();
                PlayRandomParticles();
                
                Vibrate();
                damageTime = animInfo.normalizedTime;
            }

            // Threshold for the current phase: with hitsPerPhase 3, phase One gives 9, Two 6,
            // Three 3 and Four 0, so three hits end each phase.
            int minHealth = (3 - (int)phase) * hitsPerPhase;
            --health;
            RefreshHealthBar();
            // At the threshold the laser goes off and the health bar fades out; clearing
            // isShooting lets the next missile phase start a volley.
            if (health <= minHealth)
            {
                state = State.Hit;
                animator.Play("Hit");
                hitEvent.Invoke();
                isShooting = false;
                fightSettings.laser.SetActive(false);
                healthFader.shown = false;
                return;
            }

            // Raised for hits that do not end the phase; the phase-ending hit raises only
            // hitEvent.
            eachHitEvent.Invoke();
            
            if(state ==State.Damage)
                return;
            
            foreach (var objs in damageParticlesObject)
            {
                var particles = objs.GetComponentsInChildren<ParticleSystem>();
                foreach (var p in particles)
                    p.Play(); 
            }
            
            // Switching to Vibrate stops further laser handling, and damageTime 0 makes the Damage
            // clip start from its beginning.
            rotationTime = animInfo.normalizedTime;
            damageTime = 0;
            Vibrate();
        }

        public void PlayCutscene()
        {
            // Plays the cutscene of the phase just finished, then advances: phase Two plays
            // cutscenes[1] and becomes Three, which lowers the next threshold.
            cutscenes[(int)phase].Invoke();
            
            if(phase <= Mothership.Phase.Four)
                phase++;
            
            // Idle leaves the missile and laser states inert until StartFight sets the cycle going
            // again.
            state = State.Idle;
        }

        public void SetPhase(int phase)
        {
            // Takes a 1-based number, so SetPhase(1) selects Phase.One and SetPhase(4) Phase.Four.
            this.phase = (Phase)(phase - 1);
        }

        public void StartFight()
        {
            // Shows the health bar again after Hit hid it, then enters ShootMissile after the
            // three-second delay in Fight.
            healthFader.shown = true;
            onStartFight.Invoke();
            StartCoroutine(Fight());
        }

        private void InstantiateMissile()
        {
            Ray ray = new Ray(fightSettings.missileMuzzle.position, fightSettings.missileMuzzle.forward);
            // Aims at whatever the muzzle ray hits, or at a point 75 units ahead when nothing is
            // in the way.
            var hitPoint = Physics.Raycast(ray, out var hitInfo) ? hitInfo.point : ray.GetPoint(75);
            Vector3 direction = (hitPoint - fightSettings.missileMuzzle.position);

            GameObject missile = Instantiate(fightSettings.missile, fightSettings.missileMuzzle.position, Quaternion.identity);
            
            missile.transform.forward = direction.normalized;
            // The impulse gives the missile its full launch speed at once along the aimed
            // direction; the prefab needs a Rigidbody.
            missile.GetComponent<Rigidbody>().AddForce(direction.normalized * fightSettings.missileShootForce, ForceMode.Impulse);
        }

        private bool EnemiesDead()
        {
            // The missile volley keeps firing until this returns true, so each later phase lasts
            // until its enemy group is all dead.
            switch (phase)
            {
                case Phase.One:
                {
                    // Phase One waits on no enemies, so its volley is just the configured number
                    // of missiles.
                    return true;
                }
                case Phase.Two:
                    // Array.TrueForAll returns true for an empty array, so an empty group never
                    // holds the volley back.
                    if (Array.TrueForAll(fightSettings.quadropus, value => value.dead))
                        return true;
                    break;
                case Phase.Three:
                    if (Array.TrueForAll(fightSettings.stoneguy, value => value.dead))
                        return true;
                    break;
                case Phase.Four:
                    if (Array.TrueForAll(fightSettings.leggedTv, value => value.dead))
                        return true;
                    break;
            }

            return false;
        }

        public void StartDropCycler() => StartCoroutine(DropCycler());

        public void ChangeTransformNodes()
        {
            // Without a MoveRandomToTransform on this object or a parent, the node sets are left
            // unchanged.
            if (!gameObject.GetComponentInParent<MoveRandomToTransform>())
                return;
            
            // Hands over the node set of the phase after the current one; phase Four has no case
            // and changes nothing.
            switch (phase)
            {
                case Phase.One:
                    gameObject.GetComponentInParent<MoveRandomToTransform>().NewTransformNodes(transformsPhase2);
                    break;
                
                case Phase.Two:
                    gameObject.GetComponentInParent<MoveRandomToTransform>().NewTransformNodes(transformsPhase3);
                    break;
                
                case Phase.Three:
                    gameObject.GetComponentInParent<MoveRandomToTransform>().NewTransformNodes(transformsPhase4);
                    break;
            }
        }

        public void IncreaseEmission()
        {
            emission += 0.3f;
            // Each call flashes the cubes and then settles them at the raised level, so three
            // calls end at 0.9 above the starting level.
            StartCoroutine(Blink());
        }

        public void ChangeEmissionToZero()
        {
            foreach (var c in cubes)
            {
                StartCoroutine(DecreaseEmission(c));
            }
        }

        private IEnumerator Blink()
        {
            foreach (var c in cubes)
            {
                // Renderer.material gives each cube its own material instance, so these values do
                // not change the shared asset.
                c.material.SetFloat(ShaderID.noRegion.emission, 1);
                c.material.SetFloat(ShaderID.noRegion.contrast, -1);
            }

            // Full emission and contrast -1 hold for 0.1 seconds before the stored level returns.
            yield return new WaitForSeconds(.1f);
            
            foreach (var c in cubes)
            {
                c.material.SetFloat(ShaderID.noRegion.emission, emission);
                c.material.SetFloat(ShaderID.noRegion.contrast, 0);
            }
        }

        private IEnumerator DecreaseEmission(MeshRenderer cube)
        {
            // Lowers by 0.3 per physics step until the value is no longer positive: starting at 1
            // it goes 0.7, 0.4, 0.1, -0.2 and stops, so it can end below zero.
            while (cube.material.GetFloat(ShaderID.noRegion.emission) > 0)
            {
                cube.material.SetFloat(ShaderID.noRegion.emission, cube.material.GetFloat(ShaderID.noRegion.emission) - 0.3f);
                yield return Utilities.yieldFixedUpdate;
            }

            
            // The stored level is reset after a cube's fade, so the next IncreaseEmission starts
            // again from 0.3.
            emission = 0;
        }
        
        private IEnumerator Fight()
        {
            yield return new WaitForSeconds(3f);
            state = State.ShootMissile;
        }

        private IEnumerator DropCycler()
        {
            // Takes the fragment for the current phase, which needs an entry per phase index.
            var fragment = fightSettings.fragments[(int)phase];
            fragment.SetActive(true);
            Vector3 dir = Vector3.down * 10;
            fragment.GetComponent<Rigidbody>().AddForce(dir, ForceMode.Impulse);
            
            // The fragment is detached after the push so it falls on its own instead of moving
            // with the ship.
            fragment.transform.SetParent(null);
            float time = 3;
            yield return new WaitForSeconds(time);
            // Three seconds after the drop, the fragment's child ExtendedEntity has its robustness
            // set to 0.
            fragment.GetComponentInChildren<ExtendedEntity>().robustness = 0;
        }
        
        private IEnumerator ShootingMissiles(int missileCount)
        {
            var shotWaiter = new WaitForSeconds(fightSettings.secondsBetweenMissiles);
            // Fires at least missileCount missiles, then keeps firing while the phase's enemies
            // live: with 3 missiles and enemies still up, a fourth, fifth and later shot follow
            // until they die.
            while (missileCount > 0 || !EnemiesDead())
            {
                InstantiateMissile();
                onShootMissile.Invoke();
                missileCount--;
                yield return shotWaiter;   
            }
            // Leaving the loop hands over to MoveDown and clears isShooting so ShootLaser runs its
            // setup.
            isShooting = false;
            state = State.MoveDown;
        }

        public void MissleScale()
        {
            StartCoroutine(ScalingMissile());
        }

        private void SetLaserDistance(float distance)
        {
            foreach (var laser in lasers)
                laser.distance = distance;
        }
        
        private IEnumerator ScalingMissile()
        {
            var distance = 20f;
            SetLaserDistance(distance);
            for (int i = 0; i < 60; i++)
            {
                // The first 10 frames take 1 each and the last 50 take 0.2 each, so the laser
                // length goes from 20 to 10 and then to about 0.
                distance -= i < 10 ? 1 : 0.2f; 
                SetLaserDistance(distance);
                yield return new WaitForEndOfFrame();
            }

            fightSettings.laser.SetActive(false);
            // The laser object is hidden before the length goes back to 200, so the long beam does
            // not show.
            SetLaserDistance(200);
        }

        public void Explosion()
        {
            foreach (var objs in damageParticlesObject)
            {
                // Plays every particle system under every damage object, unlike
                // PlayRandomParticles, which plays one object.
                var particles = objs.GetComponentsInChildren<ParticleSystem>();
                foreach (var p in particles)
                    p.Play();
            }
        }
    }
