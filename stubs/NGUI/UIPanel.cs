// Stand-in for NGUI (the UI plug-in): UIPanel, UIDrawCall's clipping modes and UIRoot.
// Panels keep depth, alpha, sorting and their clip region; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField]
    protected float mAlpha = 1f;
    [SerializeField]
    protected int mDepth;
    [SerializeField]
    protected int mSortingOrder;
    [SerializeField]
    protected UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    /// <summary>Clip rect in the panel's space: centre x, y and size z (width), w (height).</summary>
    [SerializeField]
    protected Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField]
    protected Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField]
    protected Vector2 mClipOffset = Vector2.zero;

    /// <summary>Set when the widgets are known not to move, so a real panel could skip rebuilding.</summary>
    public bool widgetsAreStatic;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int sortingOrder
    {
        get { return mSortingOrder; }
        set { mSortingOrder = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>Shift of the clip rect from baseClipRegion; scrolling moves the panel one way and this the other.</summary>
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    /// <summary>baseClipRegion moved by clipOffset.</summary>
    public Vector4 finalClipRegion
    {
        get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
    }

    /// <summary>Rebuilds the draw calls; nothing is drawn here, so there is nothing to rebuild.</summary>
    public void Refresh()
    {
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None,
        TextureMask,
        SoftClip,
        ConstrainButDontClip,
    }
}

/// <summary>Root of a UI hierarchy; keeps its scaling settings (the root is not rescaled here).</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public bool fitWidth;
    public bool fitHeight = true;
}
