// Stand-in for NGUI (the UI plug-in): progress bars, sliders, scroll bars, toggles, inputs,
// popup lists and buttons. Each keeps its value and runs its onChange EventDelegates when the
// value changes, with the control's static `current` set while they run.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    public delegate void OnDragFinished();

    public static UIProgressBar current;

    /// <summary>With more than 1 step the value snaps to step / (numberOfSteps - 1).</summary>
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    /// <summary>Called when a press on the bar is released.</summary>
    public OnDragFinished onDragFinished;

    [SerializeField]
    protected UIWidget mFG;
    [SerializeField]
    protected UIWidget mBG;
    [SerializeField]
    protected float mValue = 1f;
    [SerializeField]
    protected FillDirection mFill = FillDirection.LeftToRight;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; }
    }

    public FillDirection fillDirection
    {
        get { return mFill; }
        set { mFill = value; }
    }

    /// <summary>0..1. A change shows on a Filled foreground sprite and runs onChange.</summary>
    public float value
    {
        get
        {
            if (numberOfSteps > 1)
            {
                return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            }
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (before == after)
            {
                return;
            }
            UIBasicSprite sprite = mFG as UIBasicSprite;
            if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
            {
                sprite.fillAmount = after;
            }
            UIProgressBar prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    /// <summary>The foreground's alpha (the background's without one); setting applies to both.</summary>
    public float alpha
    {
        get
        {
            if (mFG != null)
            {
                return mFG.alpha;
            }
            return mBG != null ? mBG.alpha : 1f;
        }
        set
        {
            if (mFG != null)
            {
                mFG.alpha = value;
            }
            if (mBG != null)
            {
                mBG.alpha = value;
            }
        }
    }

    public bool isColliderEnabled
    {
        get
        {
            Collider c = GetComponent<Collider>();
            return c != null && c.enabled;
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isPressed && onDragFinished != null)
        {
            onDragFinished();
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
    [SerializeField]
    protected float mSize = 1f;

    /// <summary>Size of the thumb as a share of the bar, 0..1: the visible share of the content.</summary>
    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    /// <summary>Enabled toggles, for switching off the others of a group.</summary>
    static readonly List<UIToggle> list = new List<UIToggle>();

    /// <summary>Toggles of the same non-zero group are exclusive: switching one on switches the others off.</summary>
    public int group;
    /// <summary>Shown (alpha 1) while on, hidden (alpha 0) while off.</summary>
    public UIWidget activeSprite;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    protected bool mIsActive;
    protected bool mInit;

    public bool value
    {
        get
        {
            Init();
            return mIsActive;
        }
        set { Set(value); }
    }

    public bool isColliderEnabled
    {
        get
        {
            Collider c = GetComponent<Collider>();
            return c != null && c.enabled;
        }
    }

    void Init()
    {
        if (!mInit)
        {
            mInit = true;
            mIsActive = startsActive;
            ShowState();
        }
    }

    void Awake()
    {
        Init();
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    /// <summary>A click switches the toggle over; an on toggle of a group stays on.</summary>
    void OnClick()
    {
        if (enabled && !(group != 0 && value))
        {
            Set(!value);
        }
    }

    /// <summary>Sets the state; a change switches off the group's other toggles first, then runs onChange.</summary>
    public void Set(bool state)
    {
        Init();
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other.group == group)
                {
                    other.Set(false);
                }
            }
        }
        mIsActive = state;
        ShowState();
        UIToggle prev = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = prev;
    }

    void ShowState()
    {
        if (activeSprite != null)
        {
            activeSprite.alpha = mIsActive ? 1f : 0f;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    /// <summary>The input that has the keyboard focus.</summary>
    public static UIInput selection;

    /// <summary>Shows the value, or defaultText while the value is empty and the input not selected.</summary>
    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    protected string mValue = "";
    [SerializeField]
    protected string mDefaultText = "";
    protected int mSelectionStart;
    protected int mSelectionEnd;

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            mSelectionStart = mSelectionEnd = value.Length;
            UpdateLabel();
            UIInput prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
            UpdateLabel();
        }
    }

    /// <summary>The caret; the end of the text while not selected, and only settable while selected.</summary>
    public int cursorPosition
    {
        get { return isSelected ? mSelectionEnd : mValue.Length; }
        set
        {
            if (isSelected)
            {
                mSelectionEnd = Mathf.Clamp(value, 0, mValue.Length);
            }
        }
    }

    public int selectionStart
    {
        get { return isSelected ? mSelectionStart : mValue.Length; }
        set
        {
            if (isSelected)
            {
                mSelectionStart = Mathf.Clamp(value, 0, mValue.Length);
            }
        }
    }

    public int selectionEnd
    {
        get { return isSelected ? mSelectionEnd : mValue.Length; }
        set
        {
            if (isSelected)
            {
                mSelectionEnd = Mathf.Clamp(value, 0, mValue.Length);
            }
        }
    }

    void Start()
    {
        if (label != null && string.IsNullOrEmpty(mDefaultText) && string.IsNullOrEmpty(mValue))
        {
            mDefaultText = label.text;
        }
        UpdateLabel();
    }

    /// <summary>Runs onSubmit, as the Enter key does.</summary>
    public void Submit()
    {
        UIInput prev = current;
        current = this;
        EventDelegate.Execute(onSubmit);
        current = prev;
    }

    void UpdateLabel()
    {
        if (label != null)
        {
            label.text = mValue.Length == 0 && !isSelected ? mDefaultText : mValue;
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    protected string mSelectedItem;

    /// <summary>The chosen item; a change runs onChange.</summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
            {
                return;
            }
            mSelectedItem = value;
            UIPopupList prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }
}

/// <summary>Tints the tweenTarget's widget (this object by default) by state: normal, hover, pressed, disabled.</summary>
public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    protected State mState = State.Normal;
    protected Color mDefaultColor = Color.white;
    protected UIWidget mWidget;
    protected bool mInitDone;

    /// <summary>The normal colour: the target widget's colour when first looked at.</summary>
    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            if (mState == State.Normal)
            {
                SetState(State.Normal, true);
            }
        }
    }

    protected void Init()
    {
        if (!mInitDone)
        {
            mInitDone = true;
            OnInit();
        }
    }

    protected virtual void OnInit()
    {
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null)
        {
            mDefaultColor = mWidget.color;
        }
    }

    /// <summary>Switches state and gives the target widget that state's colour (at once: nothing is animated).</summary>
    public virtual void SetState(State state, bool instant)
    {
        Init();
        mState = state;
        if (mWidget != null)
        {
            mWidget.color = state == State.Hover ? hover
                : state == State.Pressed ? pressed
                : state == State.Disabled ? disabledColor
                : mDefaultColor;
        }
    }

    /// <summary>Press and hover change the state, except while disabled.</summary>
    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && mState != State.Disabled)
        {
            SetState(isPressed ? State.Pressed : State.Normal, false);
        }
    }

    protected virtual void OnHover(bool isOver)
    {
        if (enabled && mState != State.Disabled)
        {
            SetState(isOver ? State.Hover : State.Normal, false);
        }
    }
}

/// <summary>A button: runs onClick when clicked while enabled, and swaps its sprite when pressed.</summary>
public class UIButton : UIButtonColor
{
    public static UIButton current;

    public string pressedSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    protected string mNormalSprite;
    protected UISprite mSprite;
    /// <summary>isEnabled for a button without a collider.</summary>
    protected bool mEnabledNoCollider = true;

    /// <summary>The component is enabled and its collider (if any) too; setting switches the collider and the state.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider c = GetComponent<Collider>();
            return c != null ? c.enabled : mEnabledNoCollider;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider c = GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = value;
            }
            else
            {
                mEnabledNoCollider = value;
            }
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    /// <summary>The sprite shown when not pressed: the target sprite's name when first looked at.</summary>
    public string normalSprite
    {
        get
        {
            Init();
            return mNormalSprite;
        }
        set
        {
            Init();
            mNormalSprite = value;
            if (mState != State.Pressed && mSprite != null)
            {
                mSprite.spriteName = value;
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = tweenTarget.GetComponent<UISprite>();
        if (mSprite != null)
        {
            mNormalSprite = mSprite.spriteName;
        }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (mSprite != null)
        {
            mSprite.spriteName = state == State.Pressed && !string.IsNullOrEmpty(pressedSprite) ? pressedSprite : mNormalSprite;
        }
    }

    void OnClick()
    {
        if (isEnabled)
        {
            UIButton prev = current;
            current = this;
            EventDelegate.Execute(onClick);
            current = prev;
        }
    }
}
