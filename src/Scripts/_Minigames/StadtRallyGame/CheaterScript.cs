/*
 * While Left Shift is held, applies each physics step an immediate upward velocity change of
 * strength times fixedDeltaTime to the main player's Rigidbody. Start waits one frame before
 * looking up the player, so me is still null until then.
 */
using System.Collections;
using UnityEngine;

public sealed class CheaterScript: MonoBehaviour
{
  [SerializeField] private float strength = 8f;
  private Rigidbody me;

  private IEnumerator Start()
  {
    yield return null;
    me = PlayerInfo.GetMainPlayer().gameObject.GetComponent<Rigidbody>();
  }

  private void FixedUpdate()
  {
    if (Input.GetKey(KeyCode.LeftShift))
    {
      me.AddForce(Vector3.up * Time.fixedDeltaTime * strength, ForceMode.VelocityChange);
    }
  }
}
