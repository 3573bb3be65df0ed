/*
 * Forwards each Animator state exit to the Model on or above the animated object, with that
 * object's instance id and the state's full path hash.
 */
using UnityEngine;

public class AnimatorEvent : StateMachineBehaviour {

    private bool bInit = false;
    private int instanceId;
    private Model model;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The id and Model lookup runs on the first state entry only.
        if (!bInit)
        {
            instanceId = animator.gameObject.GetInstanceID();
            model = animator.gameObject.transform.GetComponentInParent<Model>();
            bInit = true;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(model != null)
        {
            model.OnActionFinish(instanceId, stateInfo.fullPathHash);
        }
    }
}
