/*
 * Keeps a pointer floating 4 units in front of and 1.2 units above the player camera every physics
 * step, turned horizontally toward the current rally target. The aim point is the last child of
 * the target's first child while that child's SphereCollider is enabled; otherwise it is the child
 * at index 4.
 */
using UnityEngine;

public sealed class FollowPlayerAndShowWay: MonoBehaviour
{
  [SerializeField] private StadtRallyController stadtRallyController = null;

  private void FixedUpdate()
  {
    PlayerCameraController camera = PlayerInfo.GetPlayer().cameraController;
    if (!camera) { return; }
    transform.position = camera.transform.position + camera.transform.forward * 4f + camera.transform.up * 1.2f;

    if (stadtRallyController.actualTarget)
    {
      bool goalCondition = stadtRallyController.actualTarget.transform.GetChild(0).transform.GetChild(stadtRallyController.actualTarget.transform.GetChild(0).transform.childCount - 1).GetComponent<SphereCollider>().enabled;
      Transform goal = stadtRallyController.actualTarget.transform.GetChild(0).transform;
      Vector3 target = goalCondition ? goal.GetChild(stadtRallyController.actualTarget.transform.GetChild(0).transform.childCount - 1).transform.position : goal.GetChild(4).transform.position;
      // Projecting onto the up plane keeps the pointer level and turns it only around the vertical
      // axis.
      transform.forward = Vector3.ProjectOnPlane(target - transform.position, Vector3.up);
    }
  }
}
