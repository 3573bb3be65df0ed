/*
 * Holds inspector-editable scale, move and alpha tween settings for one target and applies them
 * with NGUI tweeners. Each Begin call gets or adds the tweener on the target and starts it. Delay,
 * curve, from and to are then overwritten with the configured values. Each effect runs only when
 * its flag is set and the target exists.
 */
using UnityEngine;
using System;

public class NGUIAnimManager : MonoBehaviour {

    /// <summary>
    /// Serialized, so the settings below can be edited on this component.
    /// </summary>
    public NGUIanimEffect m_NGUIanimEffect1 = new NGUIanimEffect();
}

[Serializable]
public class NGUIanimEffect
{
    public GameObject G_Target;

    [Header("缩放相关参数")]
    public bool b_isScale;
    public TweenScale m_TweenScale;
    public AnimationCurve m_ScaleCurve;
    public float Scale_Duration = 1;
    public Vector3 Scale_From = Vector3.one;
    public Vector3 Scale_To = Vector3.one;
    public float Scale_StartDelay;

    [Header("移动相关参数")]
    public bool b_isMove;
    public TweenPosition m_TweenPosition;
    public AnimationCurve m_MoveCurve;
    public Vector3 Move_From;
    public Vector3 Move_To;
    public float Move_Duration = 1;
    public float Move_StartDelay;
    [Header("是否来回移动")]
    public bool b_Move_PingPong;

    [Header("透明相关参数")]
    public bool b_isAlpha;
    public TweenAlpha m_TweenAlpha;
    public float Alpha_Duration = 1;
    public float Alpha_From = 0.1f;
    public float Alpha_To = 1;
    public AnimationCurve m_AlphaCurve;
    public float Alpha_StartDelay;

    public void ScaleUI()
    {
        if (G_Target != null && b_isScale)
        {
            // Begin aims from the current scale toward one; the assignments below replace both
            // ends with Scale_From and Scale_To.
            m_TweenScale = TweenScale.Begin(G_Target.gameObject, Scale_Duration, Vector3.one);
            m_TweenScale.delay = Scale_StartDelay;
            m_TweenScale.animationCurve = m_ScaleCurve; ;
            m_TweenScale.from = Scale_From;
            m_TweenScale.to = Scale_To;
        }
    }
    /// <summary>
    /// Scale goes first, then alpha; each checks its own flag, so either may be skipped.
    /// </summary>
    public void AttackScaleUI_Alpha()
    {
        ScaleUI();
        if (G_Target != null && b_isAlpha)
        {
            // Alpha_From defaults to 0.1, so unless changed the target fades in from nearly
            // invisible.
            m_TweenAlpha = TweenAlpha.Begin(G_Target.gameObject, Alpha_Duration, 1);
            m_TweenAlpha.delay = Alpha_StartDelay;
            m_TweenAlpha.animationCurve = m_AlphaCurve;
            m_TweenAlpha.from = Alpha_From;
            m_TweenAlpha.to = Alpha_To;
        }
    }
    public void MovePos()
    {
        // Runs only when b_isMove is set; b_Move_PingPong makes it move back and forth.
        if (G_Target != null && b_isMove)
        {
            // Placing the target at Move_From first keeps it there during Move_StartDelay instead
            // of at its old position.
            G_Target.transform.localPosition = Move_From;
            m_TweenPosition = TweenPosition.Begin(G_Target.gameObject, Move_Duration, Move_To);
            m_TweenPosition.delay = Move_StartDelay;
            m_TweenPosition.animationCurve = m_MoveCurve; ;
            m_TweenPosition.from = Move_From;
            m_TweenPosition.to = Move_To;
            m_TweenPosition.style = b_Move_PingPong ? UITweener.Style.PingPong : UITweener.Style.Once;

        }
    }
}
