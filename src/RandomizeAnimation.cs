/*
 * On entering the state machine, sets the integer parameter AnimatorParam to a random index from 0
 * to NumberOfAnimations minus 1.
 */
using UnityEngine;

public class RandomizeAnimation : StateMachineBehaviour
{
    public int NumberOfAnimations;
    public string AnimatorParam;

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        // With fewer than two animations or no parameter name, the parameter is left unchanged.
        if(NumberOfAnimations > 1 && !string.IsNullOrEmpty(AnimatorParam))
        {
            animator.SetInteger(AnimatorParam, UnityEngine.Random.Range(0, NumberOfAnimations));
        }
    }   
}
