/*
 * Registers this object's serialized player infos in a static map keyed by its identifier during
 * Awake. The first instance with a given identifier is kept, and later ones are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public sealed class PlayerIdentifier : MonoBehaviour
{
  [System.Serializable]
  public struct Info {
    public Player player;
    public Damageable damageable;
    public PlayerCursor cursor;
  }

  public static Dictionary<string, Info[]> players = new Dictionary<string, Info[]>();

  [SerializeField] string identifier;

  [SerializeField] Info[] infos;

  void Awake() {
    if (!players.ContainsKey(identifier))
      players.Add(identifier, infos);
  }
}
