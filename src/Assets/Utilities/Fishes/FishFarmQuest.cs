/*
 * Makes a fish sprite lunge at the player: entering the trigger plays attack animations, after one
 * second inside it the fish chases the player, and leaving sends it back home and restores the
 * idle loop after 0.3 seconds. Update animates only while otherAnimation is false, and the attack
 * path and FlyingHigh set that flag to take over the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class FishFarmQuest : MonoBehaviour
{
    [System.Serializable]
    private struct Animations
    {
        public AnimationSettings attack;
        public AnimationSettings scan;
        public AnimationSettings apply;
    }

    [SerializeField] private FlipSprites fish;
    [SerializeField] private Animations animations;
    [SerializeField] private FlipSpritesAnimationSet animationSet;

    private bool otherAnimation = false, startAnim = false;
    /// <summary>
    /// Home point the fish returns to after a chase; FlyingHigh shifts it along with the fish.
    /// </summary>
    private Vector3 position;
    private bool attack = false;
    [SerializeField] private bool isFlying = false;

    private FlipSpritesAnimationSet anim;
    private Coroutine waiting;

    private void Awake() {
        position = fish.transform.position;
        anim = animationSet;
    }

    private void Update() {
        if (!otherAnimation) {
            fish.Animate(anim);
            // anim differs from the serialized set only after Flying has swapped it, so a flying
            // fish is kept at double scale from then on.
            if (isFlying && anim != animationSet) {
                fish.transform.localScale = Vector3.one * 2;
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.GetComponentInParent<Entity>() as Player) {
            AttackAnimation();
        }
    }

    private void OnTriggerStay(Collider other) {
        if (!(other.GetComponentInParent<Entity>() as Player)) {
            return;
        }

        if (attack) {
            // Chases at 8 units per second, but only once WaitingForAttack has set attack.
            fish.transform.position = Vector3.MoveTowards(fish.transform.position, other.transform.position, 8 * Time.fixedDeltaTime);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.GetComponentInParent<Entity>() as Player) {
            StopAttack();
        }
    }

    private IEnumerator TurningBack() {
        while (Vector3.Distance(fish.transform.position, position) > 0.01f) {
            fish.transform.position = Vector3.MoveTowards(fish.transform.position, position, 8 * Time.deltaTime);
            yield return Utilities.yieldFixedUpdate;
        }
    }

    private IEnumerator WaitingForAttack() {
        if (!attack) {
            yield return new WaitForSeconds(1);
            // StopAttack clears startAnim, so a player who leaves within the second never starts
            // the chase.
            if (startAnim)
                attack = true;
        }
        yield return null;
    }

    private void AttackAnimation() {
        
        otherAnimation = true;
        startAnim = true;

        waiting = StartCoroutine(WaitingForAttack());
        
        if (!isFlying) {
            fish.Animate(animations.apply, false);
            // Switches to the attack set only when the material's _Index is 3 at the moment apply
            // is started.
            if (fish.renderer.material.GetInt("_Index") == 3) {
                fish.Animate(animations.attack);
            }
            return;
        }
        
        fish.Animate(animations.attack);
        fish.transform.localScale = Vector3.one * 2;
    }

    private void StopAttack() {
        startAnim = false;
        attack = false;
        if (!isFlying) {
            fish.Animate(animations.scan);
        }
        // Stops a pending WaitingForAttack so it cannot set attack after the player has left.
        if (waiting != null) StopCoroutine(waiting);
        StartCoroutine(TurningBack());
        // otherAnimation stays true for 0.3 seconds more, then Update resumes the idle loop.
        StartCoroutine(ResetAnimation());

    }

    public void Flying(float height, FlipSpritesAnimationSet animationSet) {
        StartCoroutine(FlyingHigh(height, animationSet));
    }

    private IEnumerator FlyingHigh(float height, FlipSpritesAnimationSet animationSet) {
        otherAnimation = true;
        anim = animationSet;
        if (height > 0) {
            fish.Animate(anim);
            // Steps 0.1 units every 0.05 seconds, height times 10 times: height 2 gives 20 steps,
            // which is 2 units in about one second.
            for (int i = 0; i < height * 10; i++) {
                fish.transform.position += new Vector3(0, 0.1f, 0);
                position += new Vector3(0, 0.1f, 0);
                yield return new WaitForSeconds(0.05f);
            }
        } else {
            for (int i = 0; i < height * -1 * 10; i++) {
                fish.transform.position -= new Vector3(0, 0.1f, 0);
                position -= new Vector3(0, 0.1f, 0);
                yield return new WaitForSeconds(0.05f);
            }
            // Only descending hands control back to Update; after a rise otherAnimation stays true
            // until a StopAttack resets it.
            otherAnimation = false;
        }

        yield return null;
    }

    private IEnumerator ResetAnimation() {
        yield return new WaitForSeconds(0.3f);
        otherAnimation = false;
        yield return null;
    }
}
