// Stand-in for NGUI (the UI plug-in): rects, widgets, sprites, atlases, fonts, labels and sprite
// animations. They keep the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores the values UI code sets on rects, widgets, sprites and labels, and does no layout or
/// drawing with them. Anchors record a target and the UIRect found on it. Sprites look up their
/// name in an atlas's list. Sprite animations change a sprite's name as time passes, and labels
/// resize from a fixed per-character size.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    /// <summary>One side's anchor: the side follows the target at relative (0..1) plus absolute pixels.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        [NonSerialized]
        public UIRect rect;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    /// <summary>Anchors every side to the same side of t, so the rect spans t.</summary>
    public void SetAnchor(Transform t)
    {
        foreach (AnchorPoint a in Anchors)
        {
            a.target = t;
            a.absolute = 0;
        }
        leftAnchor.relative = 0f;
        bottomAnchor.relative = 0f;
        rightAnchor.relative = 1f;
        topAnchor.relative = 1f;
        // The anchors only record their targets and rects here; the widget's position and size
        // stay as they were. In NGUI, setting the anchor also updates the anchors, so the rect
        // moves and resizes to span t.
        ResetAnchors();
    }

    /// <summary>Looks up again the rect each anchor follows.</summary>
    public void ResetAnchors()
    {
        foreach (AnchorPoint a in Anchors)
        {
            a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
        }
    }

    AnchorPoint[] Anchors
    {
        get { return new AnchorPoint[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor }; }
    }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField]
    protected Color mColor = Color.white;
    [SerializeField]
    protected Pivot mPivot = Pivot.Center;
    [SerializeField]
    protected int mWidth = 100;
    [SerializeField]
    protected int mHeight = 100;
    [SerializeField]
    protected int mDepth;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Math.Max(value, 0); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Math.Max(value, 0); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>Corners in the widget's local space, placed by its pivot: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 o = NGUIMath.GetPivotOffset(mPivot);
            float x0 = -o.x * mWidth;
            float y0 = -o.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    [SerializeField]
    protected Type mType = Type.Simple;
    [SerializeField]
    protected float mFillAmount = 1f;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField]
    protected UIAtlas mAtlas;
    [SerializeField]
    protected string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    /// <summary>The atlas entry named spriteName, or null.</summary>
    public UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        return spriteList.Find(s => s != null && s.name == name);
    }

    public List<string> GetListOfSprites()
    {
        return spriteList.ConvertAll(s => s.name);
    }
}

/// <summary>
/// Plays the atlas sprites whose names start with namePrefix, sorted by name, on the UISprite
/// beside it, framesPerSecond frames a second of Time.deltaTime. With loop it starts again at the
/// first frame; without, it stays on the last.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;

    UISprite mSprite;
    List<string> mSpriteNames = new List<string>();
    int mIndex;
    float mDelta;

    /// <summary>Gathers the frames again and shows the first.</summary>
    public void RebuildSpriteList()
    {
        mSprite = GetComponent<UISprite>();
        mSpriteNames.Clear();
        if (mSprite != null && mSprite.atlas != null)
        {
            mSpriteNames = mSprite.atlas.GetListOfSprites().FindAll(n => n.StartsWith(namePrefix, StringComparison.Ordinal));
            mSpriteNames.Sort(StringComparer.Ordinal);
        }
        mIndex = 0;
        mDelta = 0f;
        if (mSpriteNames.Count > 0)
        {
            mSprite.spriteName = mSpriteNames[0];
        }
    }

    void Update()
    {
        if (mSpriteNames.Count < 2 || framesPerSecond <= 0)
        {
            return;
        }
        mDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (mDelta >= rate)
        {
            mDelta -= rate;
            if (mIndex + 1 < mSpriteNames.Count)
            {
                mIndex++;
            }
            else if (loop)
            {
                mIndex = 0;
            }
            mSprite.spriteName = mSpriteNames[mIndex];
        }
    }
}

/// <summary>A bitmap font; labels only hold it.</summary>
public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField]
    protected string mText = "";
    [SerializeField]
    protected int mFontSize = 16;
    [SerializeField]
    protected FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField]
    protected UIFont mFont;
    [SerializeField]
    protected Font mTrueTypeFont;
    [SerializeField]
    protected bool mEncoding = true;
    [SerializeField]
    protected int mMaxLineCount;
    [SerializeField]
    protected Overflow mOverflow = Overflow.ShrinkContent;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            FitToText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            mFontSize = value;
            FitToText();
        }
    }

    public FontStyle fontStyle
    {
        get { return mFontStyle; }
        set { mFontStyle = value; }
    }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set { mFont = value; }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set { mTrueTypeFont = value; }
    }

    public bool supportEncoding
    {
        get { return mEncoding; }
        set { mEncoding = value; }
    }

    /// <summary>0 means no limit.</summary>
    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value; }
    }

    /// <summary>A single-line label is one whose maxLineCount is 1.</summary>
    public bool multiLine
    {
        get { return mMaxLineCount != 1; }
        set
        {
            if (multiLine != value)
            {
                mMaxLineCount = value ? 0 : 1;
            }
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            mOverflow = value;
            FitToText();
        }
    }

    /// <summary>
    /// ResizeFreely sizes the label to its text, ResizeHeight only its height. With no font to
    /// measure, every character counts fontSize wide and every line fontSize tall.
    /// </summary>
    void FitToText()
    {
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight)
        {
            return;
        }
        string[] lines = mText.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Math.Max(longest, line.Length);
        }
        if (mOverflow == Overflow.ResizeFreely)
        {
            mWidth = longest * mFontSize;
        }
        mHeight = lines.Length * mFontSize;
    }
}
