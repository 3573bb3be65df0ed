/*
 * Thin wrapper that forwards value, alpha, fill direction and callbacks to an NGUI UISlider.
 */
using UnityEngine;

public class TUISlider : MonoBehaviour {

    public UISlider slider;

    public void BindDragFinishedEvent(UIProgressBar.OnDragFinished callback)
    {
        // Assignment replaces any earlier drag-finished callback, while BindChangeEvent adds to
        // the change list.
        slider.onDragFinished = callback;
    }

    public void BindChangeEvent(EventDelegate.Callback callback)
    {
        EventDelegate.Add(slider.onChange, callback);
    }

    public float value
    {
        get { return slider.value; }
        set { slider.value = value; }
    }

    public float alpha
    {
        get { return slider.alpha; }
        set { slider.alpha = value; }
    }

    public UIProgressBar.FillDirection fillDirection
    {
        get { return slider.fillDirection; }
        set { slider.fillDirection = value; }
    }

    public bool isColliderEnabled
    {
        get { return slider.isColliderEnabled; }
    }

    /// <summary>
    /// Toggles this wrapper component, not the slider.
    /// </summary>
    public bool enable
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
