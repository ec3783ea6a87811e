/*
 * Asset holding one challenge's settings for HalfpipeController; at time-up, the first scoreInfos
 * entry in array order whose score the total reaches picks the respawn point, otherwise
 * loseLocation does.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Halfpipe/Challenge")]
public sealed class HalfpipeChallenge : ScriptableObject
{
  [System.Serializable]
  public struct ScoreInfo
  {
    public uint score;
    public string location;
  }

  public float maxHeight;
  public float maxDuration;
  public float initialDuration;
  public float duration;
  public float increasedTrickDuration;
  public float turnSpeed;
  public Material material;

  public ScoreInfo[] scoreInfos;
  public string loseLocation;
  public string heightLocation;
}
