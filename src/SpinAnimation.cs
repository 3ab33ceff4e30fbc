/*
 * onSpin re-enables the animator if needed and replays SpinAnimation from its start;
 * onFinishSpinAnimation forwards to MiniPoker.SpinBtn_Click.
 */
using UnityEngine;

public class SpinAnimation : MonoBehaviour
{
    [SerializeField] private MiniPoker miniPoker;
    [SerializeField] private Animator animator;

    public void onFinishSpinAnimation()
    {
        miniPoker.SpinBtn_Click();
    }

    public void onSpin()
    {
        if (!animator.isActiveAndEnabled)
        {
            animator.enabled = true;
        }
        animator.Play("SpinAnimation", 0, 0f);
    }
}
