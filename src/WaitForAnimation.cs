/*
 * A yield instruction that holds a coroutine until the animator's given layer is in the named
 * state and that state has played through once.
 */
using UnityEngine;

/// <summary>
/// アニメーションの再生が終了するまで待つ
/// </summary>
public class WaitForAnimation : CustomYieldInstruction
{
    protected Animator m_animator;
    protected int m_layer;
    protected string m_lastStateName = "Exit";

    public WaitForAnimation(Animator animator, string lastStateName, int layer = 0)
    {
        Init(animator, lastStateName, layer);
    }

    protected void Init(Animator animator, string lastStateName, int layer)
    {
        m_animator = animator;
        m_lastStateName = lastStateName;
        m_layer = layer;
    }

    public override bool keepWaiting
    {
        get
        {
            AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(m_layer);
            // 最後の状態が終わるまで待つ
            return !state.IsName(m_lastStateName)
                || state.normalizedTime < 1;
        }
    }
}
