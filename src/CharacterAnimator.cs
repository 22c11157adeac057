using UnityEngine;

/// <summary>
/// Plays a fish's actions on its Animator. The actions whose end Charactor2D waits for return
/// the state's length in seconds, which Charactor2D uses as the action time.
/// </summary>
public class CharacterAnimator
{
    Animator m_Animator;

    public CharacterAnimator(Animator animator, Transform owner, Charactor2D role)
    {
        m_Animator = animator;
    }

    public AnimatorStateInfo GetCurrAnimatorState()
    {
        return m_Animator.GetCurrentAnimatorStateInfo(0);
    }

    /// <summary>
    /// Plays the state from its start and returns its length; the zero-time update makes the
    /// Animator report the new state at once.
    /// </summary>
    public float Play(string stateName)
    {
        m_Animator.Play(stateName, 0, 0f);
        m_Animator.Update(0);
        return m_Animator.GetCurrentAnimatorStateInfo(0).length;
    }

    public void DoIdle()
    {
        Play("Idle");
    }

    public void DoRunForward()
    {
        Play("Move");
    }

    public void DoRunBackward()
    {
        Play("Move");
    }

    public void DoJump()
    {
        Play("Jump");
    }

    public void DoJumpDown()
    {
        Play("JumpDown");
    }

    public void DoDie()
    {
        Play("Die");
    }

    public float DoHurt()
    {
        return Play("Hit");
    }

    // Charactor2D waits for this state by the name "readyattack".
    public float DoAimTarget()
    {
        return Play("readyattack");
    }

    public float DoAttack()
    {
        return Play("Attack");
    }

    public float DoRun()
    {
        return Play("Sprint");
    }

    public float DoSkill1()
    {
        return Play("Skill1");
    }

    public float DoBigSkill1()
    {
        return Play("BigSkill1");
    }
}
