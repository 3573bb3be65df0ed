/*
 * Wraps an NGUI UIScrollBar. It passes value, bar size, alpha and fill direction straight through
 * and lets callers attach drag-finished and change callbacks.
 */
using UnityEngine;

public class TUIScrollBar : MonoBehaviour
{
    public UIScrollBar scrollBar;
    /// <summary>
    /// 该回调在进度条拖拽结束时执行
    /// </summary>
    public void BindDragFinishedEvent(UIProgressBar.OnDragFinished callback)
    {
        // Assigning here replaces any drag-finished callback already set, while BindChangeEvent
        // adds to a list.
        scrollBar.onDragFinished = callback;
    }
    /// <summary>
    /// 当进度条的值发生变化时，会调用该回调
    /// </summary>
    public void BindChangeEvent(EventDelegate.Callback callback)
    {
        EventDelegate.Add(scrollBar.onChange, callback);
    }

    /// <summary>
    /// 进度条的百分比值，范围0-1
    /// </summary>
    public float value
    {
        get { return scrollBar.value; }
        set { scrollBar.value = value; }
    }
    /// <summary>
    /// 滚动条的大小
    /// @ 通过改变BarSize来增大滚动条
    /// </summary>
    public float barSize
    {
        get { return scrollBar.barSize; }
        set { scrollBar.barSize = value; }
    }

    /// <summary>
    /// 进度条的透明度，范围0-1
    /// </summary>
    public float alpha
    {
        get { return scrollBar.alpha; }
        set { scrollBar.alpha = value; }
    }

    /// <summary>
    /// 进度条的填充方式，范围为从左到右，从右到左，从下到上和从上到下
    /// </summary>
    public UIProgressBar.FillDirection fillDirection
    {
        get { return scrollBar.fillDirection; }
        set { scrollBar.fillDirection = value; }
    }

    public bool isColliderEnabled
    {
        // Read-only; it reports the scroll bar's own collider state.
        get{ return scrollBar.isColliderEnabled;}
    }
    /// <summary>
    /// 是否显示进度条
    /// </summary>
    public bool enable
    {
        // Enables or disables this wrapper component, not the wrapped scroll bar.
        get { return enabled; }
        set { enabled = value; }
    }
   
}
