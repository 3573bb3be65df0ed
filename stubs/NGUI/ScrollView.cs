// Stand-in for NGUI (the UI plug-in): UIScrollView, SpringPanel and UIDragDropItem.
// A scroll view moves its panel and shifts the panel's clip offset the other way, so the content
// slides under a fixed view; its scroll bars follow. Dragging is driven by the OnPress /
// OnDragStart / OnDrag / OnDragEnd messages that UICamera.Notify sends.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public Movement movement = Movement.Horizontal;
    /// <summary>When set, shouldMove is false while the content fits inside the view.</summary>
    public bool disableDragIfFits;
    /// <summary>Which part of the content lines up with the view on an axis without a scroll bar.</summary>
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    protected Transform mTrans;
    protected UIPanel mPanel;
    protected Bounds mBounds;
    protected bool mCalculatedBounds;
    protected bool mShouldMove;
    /// <summary>Set while the view moves itself, so the scroll bars' onChange does not move it again.</summary>
    protected bool mIgnoreCallbacks;

    public UIPanel panel
    {
        get { return mPanel; }
    }

    public bool canMoveHorizontally
    {
        get { return movement != Movement.Vertical; }
    }

    public bool canMoveVertically
    {
        get { return movement != Movement.Horizontal; }
    }

    /// <summary>Bounds of all the widgets under the view (inactive ones too), in the view's space.</summary>
    public virtual Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, true);
            }
            return mBounds;
        }
    }

    public virtual bool shouldMove
    {
        get
        {
            if (!disableDragIfFits)
            {
                return true;
            }
            if (mPanel == null)
            {
                return false;
            }
            Bounds b = bounds;
            Vector4 clip = mPanel.finalClipRegion;
            float hx = clip.z * 0.5f;
            float hy = clip.w * 0.5f;
            if (canMoveHorizontally && (b.min.x < clip.x - hx || b.max.x > clip.x + hx))
            {
                return true;
            }
            return canMoveVertically && (b.min.y < clip.y - hy || b.max.y > clip.y + hy);
        }
    }

    protected virtual void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    protected virtual void Start()
    {
        if (horizontalScrollBar != null)
        {
            EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        }
        if (verticalScrollBar != null)
        {
            EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        }
        UpdateScrollbars(true);
    }

    /// <summary>A scroll bar moved: scroll to match it.</summary>
    public void OnScrollBar()
    {
        if (mIgnoreCallbacks)
        {
            return;
        }
        mIgnoreCallbacks = true;
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
        mIgnoreCallbacks = false;
    }

    /// <summary>
    /// Scrolls so the view stands at x (0 left edge .. 1 right edge of the content) and y (0 top
    /// .. 1 bottom), on the axes the view can move along.
    /// </summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (mPanel == null)
        {
            return;
        }
        Bounds b = bounds;
        Vector4 clip = mPanel.finalClipRegion;
        Vector2 half = ViewHalfSize(clip);
        float cx = Mathf.Lerp(b.min.x + half.x, b.max.x - half.x, x);
        float cy = Mathf.Lerp(b.max.y - half.y, b.min.y + half.y, y);
        Vector3 pos = mTrans.localPosition;
        Vector2 offset = mPanel.clipOffset;
        if (canMoveHorizontally)
        {
            pos.x += clip.x - cx;
            offset.x += cx - clip.x;
        }
        if (canMoveVertically)
        {
            pos.y += clip.y - cy;
            offset.y += cy - clip.y;
        }
        mTrans.localPosition = pos;
        mPanel.clipOffset = offset;
        if (updateScrollbars)
        {
            UpdateScrollbars(false);
        }
    }

    /// <summary>Sets the scroll bars from the content's place under the view.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (mPanel == null)
        {
            return;
        }
        if (recalculateBounds)
        {
            mCalculatedBounds = false;
            mShouldMove = shouldMove;
        }
        Bounds b = bounds;
        Vector4 clip = mPanel.finalClipRegion;
        Vector2 half = ViewHalfSize(clip);
        if (horizontalScrollBar != null && b.max.x > b.min.x)
        {
            UpdateScrollbars(horizontalScrollBar, clip.x - half.x - b.min.x, b.max.x - clip.x - half.x, b.size.x, half.x * 2f, false);
        }
        if (verticalScrollBar != null && b.max.y > b.min.y)
        {
            UpdateScrollbars(verticalScrollBar, clip.y - half.y - b.min.y, b.max.y - clip.y - half.y, b.size.y, half.y * 2f, true);
        }
    }

    /// <summary>
    /// Sets one bar: contentMin is how much content lies beyond the view's low edge (left or
    /// bottom), contentMax beyond its high edge. The value is the share of the hidden content that
    /// lies before the view (left, or top when inverted); the bar size is the visible share.
    /// </summary>
    protected void UpdateScrollbars(UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted)
    {
        if (slider == null)
        {
            return;
        }
        bool ignoring = mIgnoreCallbacks;
        mIgnoreCallbacks = true;
        if (viewSize < contentSize)
        {
            float before = System.Math.Max(inverted ? contentMax : contentMin, 0f);
            float after = System.Math.Max(inverted ? contentMin : contentMax, 0f);
            slider.value = before + after > 0.001f ? before / (before + after) : 0f;
        }
        UIScrollBar bar = slider as UIScrollBar;
        if (bar != null)
        {
            bar.barSize = contentSize > 0f ? viewSize / contentSize : 1f;
        }
        mIgnoreCallbacks = ignoring;
    }

    /// <summary>Scrolls to the scroll bars' values (the content pivot on an axis without a bar).</summary>
    public virtual void UpdatePosition()
    {
        if (mIgnoreCallbacks || (horizontalScrollBar == null && verticalScrollBar == null))
        {
            return;
        }
        mIgnoreCallbacks = true;
        mCalculatedBounds = false;
        Vector2 pivot = NGUIMath.GetPivotOffset(contentPivot);
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : pivot.x;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pivot.y;
        SetDragAmount(x, y, false);
        UpdateScrollbars(true);
        mIgnoreCallbacks = false;
    }

    /// <summary>Half the visible size; soft clipping narrows it by the softness on each side.</summary>
    Vector2 ViewHalfSize(Vector4 clip)
    {
        Vector2 half = new Vector2(clip.z * 0.5f, clip.w * 0.5f);
        if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            half.x -= mPanel.clipSoftness.x;
            half.y -= mPanel.clipSoftness.y;
        }
        return half;
    }
}

/// <summary>Springs a panel to a target local position, moving its clip offset the other way, then calls onFinished.</summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    /// <summary>Higher is faster: each second covers about strength times the remaining distance (at most all of it per frame).</summary>
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        UIPanel panel = GetComponent<UIPanel>();
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
        bool arrived = Vector3.Distance(after, target) < 0.01f;
        if (arrived)
        {
            after = target;
        }
        t.localPosition = after;
        Vector2 offset = panel.clipOffset;
        offset.x -= after.x - before.x;
        offset.y -= after.y - before.y;
        panel.clipOffset = offset;
        UIScrollView view = GetComponent<UIScrollView>();
        if (view != null)
        {
            view.UpdateScrollbars(false);
        }
        if (arrived)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>
/// An item that can be dragged: a press then OnDragStart starts the drag, OnDrag moves it, and
/// releasing (OnDragEnd or OnPress(false)) drops it onto UICamera.hoveredObject.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
    /// <summary>Drag a copy and leave the item in place; the copy is destroyed when dropped.</summary>
    public bool cloneOnDrag;
    public bool interactable = true;

    protected Transform mTrans;
    /// <summary>The parent the item had when the drag started.</summary>
    protected Transform mParent;
    protected UICamera.MouseOrTouch mTouch;
    protected bool mPressed;
    protected bool mDragging;

    protected virtual void Awake()
    {
        mTrans = transform;
    }

    protected virtual void Start()
    {
        mTrans = transform;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!interactable)
        {
            return;
        }
        if (isPressed)
        {
            mTouch = UICamera.currentTouch;
            mPressed = true;
        }
        else
        {
            mPressed = false;
            StopDragging(UICamera.hoveredObject);
        }
    }

    protected virtual void OnDragStart()
    {
        if (interactable && enabled && mPressed)
        {
            StartDragging();
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (interactable && enabled && mDragging)
        {
            OnDragDropMove(delta);
        }
    }

    protected virtual void OnDragEnd()
    {
        StopDragging(UICamera.hoveredObject);
    }

    /// <summary>Starts dragging this item, or (cloneOnDrag) a copy beside it that takes over the touch.</summary>
    public virtual void StartDragging()
    {
        if (!interactable || mDragging)
        {
            return;
        }
        if (!cloneOnDrag)
        {
            mDragging = true;
            OnDragDropStart();
            return;
        }
        mPressed = false;
        GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
        clone.transform.localPosition = mTrans.localPosition;
        clone.transform.localRotation = mTrans.localRotation;
        clone.transform.localScale = mTrans.localScale;
        if (mTouch != null && mTouch.pressed == gameObject)
        {
            mTouch.current = clone;
            mTouch.pressed = clone;
            mTouch.dragged = clone;
            mTouch.last = clone;
        }
        UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
        item.cloneOnDrag = false;
        item.mTouch = mTouch;
        item.mPressed = true;
        item.mDragging = true;
        item.Start();
        item.OnDragDropStart();
        mTouch = null;
    }

    /// <summary>Ends the drag, if any, dropping onto go.</summary>
    public void StopDragging(GameObject go)
    {
        if (mDragging)
        {
            mDragging = false;
            OnDragDropRelease(go);
        }
    }

    protected virtual void OnDragDropStart()
    {
        mParent = mTrans.parent;
    }

    protected virtual void OnDragDropMove(Vector2 delta)
    {
        mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
    }

    /// <summary>
    /// Dropped onto surface: a dragged copy is destroyed; the item itself joins the surface's
    /// parent, or goes back to its own parent when there is no surface. Grids and tables it left or
    /// joined reposition.
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            OnDragDropEnd();
            NGUITools.Destroy(gameObject);
            return;
        }
        Transform target = surface != null && surface.transform.parent != null ? surface.transform.parent : mParent;
        mTrans.parent = target;
        RepositionLayout(mParent);
        RepositionLayout(target);
        OnDragDropEnd();
    }

    protected virtual void OnDragDropEnd()
    {
    }

    static void RepositionLayout(Transform t)
    {
        if (t == null)
        {
            return;
        }
        UIGrid grid = t.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.repositionNow = true;
        }
        UITable table = t.GetComponent<UITable>();
        if (table != null)
        {
            table.repositionNow = true;
        }
    }
}
