/*
 * Spawns loot boxes and special balls around this object through two endless coroutines started in
 * OnEnable. One coroutine drops a box from boxHeight above a random point within boxRadius, and it
 * spawns a new box only after its previous box is gone. The other coroutine places a random
 * special-ball prefab within ballRadius, at a point where no ball or player is nearby. Random
 * points are flat offsets in the XZ plane around transform.position.
 */
using System.Collections;
using UnityEngine;

public sealed class BasketballLootSpawner: MonoBehaviour
{
  [SerializeField] private float boxHeight = 10f;
  [SerializeField] private float boxRadius = 2.5f;
  [SerializeField] private float ballRadius = 5f;
  [SerializeField] private float specialBallTime = 5f;
  [SerializeField] private float specialBallTimeAdditional = 10f;
  [SerializeField] private float lootTime = 15f;
  [SerializeField] private float lootTimeAdditional = 10f;
  [SerializeField] private GameObject box;
  [SerializeField] private GameObject[] specialBalls;

  private void OnEnable()
  {
    StartCoroutine(SpawningLoot());
    StartCoroutine(SpawningSpecialBalls());
  }

  /// <summary>
  /// Lays the 2D unit-disc sample onto the XZ plane so that spawn points stay level with this
  /// object.
  /// </summary>
  private Vector3 insideUnitCircle { 
    get
    {
      Vector2 circle = Random.insideUnitCircle;
      return new Vector3(circle.x, 0f, circle.y);
    }
  }

  public Vector3 SpawnPosition(float radius)
  {
    return transform.position + insideUnitCircle * radius;
  }

  /// <summary>
  /// Reports true when any collider within radius, triggers included, has a BallCharger on itself
  /// or a child, or belongs to an Entity that is a Player.
  /// </summary>
  public bool CheckOverlap(Vector3 position, float radius)
  {
    Collider[] colliders = Physics.OverlapSphere(position, radius,
        Physics.AllLayers, QueryTriggerInteraction.Collide);

    foreach (Collider col in colliders)
    {
      if (col.GetComponentInChildren<BallCharger>()) { return true; }
      if (col.GetComponentInParent<Entity>() is Player) { return true; }
    }
    return false;
  }

  private IEnumerator SpawningLoot()
  {
    GameObject currentBox = null;
    while (true)
    {
      // Example: with lootTime 15 and lootTimeAdditional 10, each wait lasts between 15 and 25
      // seconds.
      yield return new WaitForSeconds(this.lootTime + Random.Range(0f, this.lootTimeAdditional));
      // Polls every frame while the previous box still exists; if the box outlives the delay, the
      // next one appears as soon as the old one is destroyed.
      while (currentBox) { yield return null; }
      currentBox = Instantiate(this.box, SpawnPosition(this.boxRadius) + Vector3.up * this.boxHeight,
        Quaternion.identity);
    }
  }
  public IEnumerator SpawningSpecialBalls()
  {
    while (true)
    {
      // Both arguments end up as floats, so the float overload applies; the defaults give a wait
      // of 5 to 15 seconds.
      yield return new WaitForSeconds(this.specialBallTime + Random.Range(0, this.specialBallTimeAdditional));
      Vector3 position;
      while (true)
      {
        position = SpawnPosition(this.ballRadius);
        // Picks a fresh point every frame until a 4-unit sphere is free of balls and players, so a
        // crowded area can delay the spawn indefinitely.
        if (!CheckOverlap(position, 4f)) { break; }
        yield return null;
      }
      // The integer Random.Range excludes its upper bound, so any index is valid, but specialBalls
      // must hold at least one prefab.
      Instantiate(this.specialBalls[Random.Range(0, this.specialBalls.Length)], position,
        Quaternion.identity);
    }
  }
}
