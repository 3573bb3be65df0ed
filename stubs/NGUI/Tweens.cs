// Stand-in for NGUI (the UI plug-in): UITweener and the tweens the game uses (TweenAlpha,
// TweenScale, TweenPosition). After `delay` seconds a tween moves its value from `from` to `to`
// over `duration` seconds of Time.deltaTime; a Once tween then runs onFinished and disables itself.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>The tween whose onFinished is running.</summary>
    public static UITweener current;

    public Style style = Style.Once;
    /// <summary>Maps the linear 0..1 progress when it has keys.</summary>
    public AnimationCurve animationCurve;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    protected float mFactor;
    /// <summary>1 while playing forward, -1 while playing back (a PingPong tween's way back).</summary>
    protected float mDirection = 1f;
    protected bool mStarted;
    protected float mStartTime;

    protected virtual void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
        {
            return;
        }
        mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
        if (style == Style.Loop && mFactor > 1f)
        {
            mFactor -= (float)System.Math.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        bool finished = style == Style.Once && (mFactor >= 1f || mFactor <= 0f);
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor, finished);
        if (finished)
        {
            enabled = false;
            UITweener prev = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = prev;
        }
    }

    /// <summary>Applies the value at progress factor (0..1), through animationCurve when it has keys.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (animationCurve != null && animationCurve.length > 0)
        {
            val = animationCurve.Evaluate(val);
        }
        OnUpdate(val, isFinished);
    }

    /// <summary>Back to the start of the playing direction; the delay counts again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>The T on go (added if missing), set to play once forward from the start over duration.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        UITweener tw = comp;
        tw.mStarted = false;
        tw.mFactor = 0f;
        tw.mDirection = 1f;
        tw.style = Style.Once;
        tw.duration = duration;
        tw.enabled = true;
        return comp;
    }

    /// <summary>A zero duration applies the end value at once.</summary>
    protected void FinishIfInstant()
    {
        if (duration <= 0f)
        {
            Sample(1f, true);
            enabled = false;
        }
    }
}

/// <summary>Fades the alpha of the widget or panel on its object (or below it).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;

    public float value
    {
        get { return Rect != null ? Rect.alpha : 1f; }
        set
        {
            if (Rect != null)
            {
                Rect.alpha = value;
            }
        }
    }

    UIRect Rect
    {
        get
        {
            if (mRect == null)
            {
                mRect = GetComponentInChildren<UIRect>();
            }
            return mRect;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}

/// <summary>Scales its object (localScale).</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        comp.FinishIfInstant();
        return comp;
    }
}

/// <summary>Moves its object (localPosition).</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Vector3.Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        comp.FinishIfInstant();
        return comp;
    }
}
