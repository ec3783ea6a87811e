/*
 * Coin pickup that flies toward the player's center once the player touches its trigger, and is
 * then collected. A DefaultCoin adds coinCount coins and endurance, then removes itself after a
 * short animation. A MultiCoin instead clones itself coinCount times as single DefaultCoins,
 * launches the clones outward in a ring and destroys the original. Each clone runs CoinsFlying: it
 * ignores the player's collider, turns its trigger back on after one second, blinks, and destroys
 * itself after about four seconds unless it is picked up first.
 */
using System.Collections;
using UnityEngine;

public sealed class Coin : MonoBehaviour {
    public enum CoinType {
        DefaultCoin,
        MultiCoin
    }
    [SerializeField]
    float multipleCoinsSpeedUp = 5;
    [SerializeField]
    float multipleCoinsSpeedForward = 5;
    [SerializeField]
    Animator animator;
    [SerializeField]
    Renderer renderer;
    [SerializeField]
    CoinType coinType = CoinType.DefaultCoin;
    [SerializeField]
    uint coinCount = 1;
    [SerializeField]
    GameObject collectCoinEffect;
    [SerializeField]
    GameObject destroyed;
    [SerializeField]
    Collider trigger;
    [SerializeField]
    float maxSpeed = 24;
    [SerializeField]
    float minDistance = .5f;
    [SerializeField]
    float acceleration = 4;
    BoxCollider thisCollider;

    private void OnTriggerEnter(Collider col) {
        Player player = col.GetComponentInParent<Entity>() as Player;
        if (!PlayerInfo.IsPlayer(player)) return;

        // Disabling the trigger stops later entries from starting a second follow coroutine for
        // the same coin.
        trigger.enabled = false;
        StartCoroutine(FollowingPlayer(transform, player.center, player));
    }
    IEnumerator FollowingPlayer(Transform transform, OffsetTransform goal, Player player) {
        Vector3 followSpeed = Vector3.zero;

        while (true) {
            Vector3 disGoal = goal.position - transform.position;
            if (disGoal.magnitude < minDistance) {
                CollectCoin(player);
                break;
            }
            // Target velocity grows with the remaining distance: 2 units away with maxSpeed 24
            // gives 48 units per second, easing off as the coin closes in; followSpeed blends
            // toward it each physics step.
            Vector3 moveSpeed = disGoal * maxSpeed;
            followSpeed += (moveSpeed - followSpeed) * Utilities.HalfTimeFactor(acceleration, Time.fixedDeltaTime);
            transform.position += followSpeed * Time.fixedDeltaTime;

            yield return Utilities.yieldFixedUpdate;
        }
    }
    void CollectCoin(Player player) {
        switch (coinType) {
            case CoinType.DefaultCoin:
                animator.enabled = true;
                StartCoroutine(CollectingCoin(player));
                break;
            case CoinType.MultiCoin:
                StartCoroutine(MultipleCoins(player));
                break;
        }
    }

    IEnumerator CollectingCoin(Player player) {
        animator.Play("CollectCoin");
        
        CollectCoinEffect(player);

        Inventory.IncreaseCoins(coinCount);
        Inventory.endurance += .25f;
        // Endurance rises by a quarter per collected coin but is capped at .999, so it stays below
        // 1.
        if (Inventory.endurance >= 1) Inventory.endurance = .999f;
        yield return new WaitForSeconds(.5f);

        // The half-second wait lets the collect animation play; destroyed, when set, is removed
        // instead of this object.
        Destroy(destroyed ? destroyed : gameObject);
    }
    void CollectCoinEffect(Player player) {
        GameObject effect = Instantiate(collectCoinEffect, player.transform);
        effect.transform.localPosition = Vector3.zero;
    }
    void FlyCoinEffect(Transform coinTransform) {
        GameObject g = Instantiate(collectCoinEffect, coinTransform.position, Quaternion.identity);
        Transform t = g.GetComponent<Transform>();
        t.SetParent(coinTransform);
        t.localPosition = new Vector3(0, 0, 0);
    }

    IEnumerator MultipleCoins(Player player)
    {
        animator.Play("MultipleCoins");
        CollectCoinEffect(player);


        // Clones copy this coin, including its already disabled trigger, so each copy is reset to
        // a single DefaultCoin and cannot split again.
        GameObject[] spawnedCoins = new GameObject[coinCount];
        for (int i = 0; i < coinCount; i++)
        {
            spawnedCoins[i] = SpawnCoin();

            Coin coin = spawnedCoins[i].GetComponent<Coin>();
            coin.thisCollider = spawnedCoins[i].gameObject.AddComponent<BoxCollider>();
            coin.coinType = CoinType.DefaultCoin;
            coin.coinCount = 1;
            FlyCoinEffect(spawnedCoins[i].GetComponent<Transform>());
            // Started on the clone, so it keeps running after the original is destroyed below.
            coin.StartCoroutine(coin.CoinsFlying(player));

            // Spreads the launches evenly round a circle: with coinCount 4, i = 0 pushes along +z
            // and i = 1, at π/2, along +x.
            var externAngle = 2 * Mathf.PI * i / coinCount;

            Rigidbody forceAdd = spawnedCoins[i].AddComponent<Rigidbody>();
            forceAdd.AddForce(Mathf.Sin(externAngle) * multipleCoinsSpeedForward,
                multipleCoinsSpeedUp, Mathf.Cos(externAngle) * multipleCoinsSpeedForward,
                ForceMode.VelocityChange);
        }

        Destroy(this.gameObject);

        yield return null;
    }

    IEnumerator CoinsFlying(Player player)
    {
        Physics.IgnoreCollision(thisCollider, player.gameObject.GetComponent<Collider>());
        trigger.enabled = false;

        // For the first second the trigger stays off, so a fresh clone cannot be collected at
        // once; then come 8 slow toggles of .125 s and 32 fast toggles of .03125 s, one second
        // each.
        yield return new WaitForSeconds(1);

        trigger.enabled = true;

        yield return new WaitForSeconds(1);

        for (int i = 0; i < 8; i++)
        {
            renderer.enabled = !renderer.enabled;
            yield return new WaitForSeconds(.125f);
        }

        for (int i = 0; i < 32; i++)
        {
            renderer.enabled = !renderer.enabled;
            yield return new WaitForSeconds(.03125f);
        }

        Destroy(this.gameObject);
    }

    GameObject SpawnCoin() {
        return Instantiate(gameObject, transform.position, Quaternion.identity);
    }
}
