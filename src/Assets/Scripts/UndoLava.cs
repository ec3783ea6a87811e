/*
 * When its animator state exits, StampferLavaSwitch.timer is set to 2 and hitCount is reset to 0
 * on the animator of the object tagged "Stampfer".
 */
using UnityEngine;
public sealed class UndoLava : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        StampferLavaSwitch.timer = 2;
        GameObject.FindGameObjectWithTag("Stampfer").GetComponent<Animator>().SetInteger("hitCount", 0);
    }
}
