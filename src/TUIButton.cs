/*
 * Wraps an NGUI UIButton, its labels and its background sprite behind properties and helpers.
 * Text, font size and colour all go to the first label, while sprite names go to the UIButton.
 * Awake records the starting normal sprite so SetBtnSprState can swap in the pressed sprite and
 * later restore it. SetEffect and ClearEffect switch the button between a disabled look and normal
 * use.
 */
using UnityEngine;

/// <summary>
/// NGUI UIButton
/// </summary>
public class TUIButton : TUIControlBase
{
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UILabel label2;
    [SerializeField]
    private UISprite backSprite;
    //提示spirite
    public UISprite m_TiShiSprite;

    public UISprite liuGuang;

    /// <summary>
    /// Forwards to UIButton.isEnabled, whereas enable below switches the UIButton component's own
    /// enabled flag.
    /// </summary>
    public bool isEnabled
    {
        get { return button.isEnabled; }
        set { button.isEnabled = value; }
    }
    /// <summary>
    /// 按钮文本
    /// </summary>
    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }

    public UILabel UILabel01
    {
        get { return label; }
        set { label = value; }
    }

    public UILabel UILabel02
    {
        get { return label2; }
        set { label2 = value; }
    }

    /// <summary>
    /// 可改变控件的字体大小
    /// </summary>
    public int fontsize
    {
        get { return label.fontSize; }
        set { label.fontSize = value; }
    }
    /// <summary>
    /// 改变字体颜色
    /// </summary>
    public Color textcolor
    {
        get { return label.color; }
        set { label.color = value; }
    }
    /// <summary>
    /// 控制UIButton是否可以使用功能
    /// </summary>
    public bool enable
    {
        get { return button.enabled; }
        set { button.enabled = value; }
    }
    /// <summary>
    /// 控制使用的图片
    /// </summary>
    public string background
    {
        get { return button.normalSprite; }
        set { button.normalSprite = value; }
    }
    /// <summary>
    /// 按下时的图片
    /// </summary>
    public string pressedSprite
    {
        get { return button.pressedSprite; }
        set { button.pressedSprite = value; }
    }

    public void BindClickEvent(UIEventListener.VoidDelegate callback)
    {
        // Assignment replaces any click handler already set on this object's listener instead of
        // adding another; the other Bind methods do the same.
        UIEventListener.Get(gameObject).onClick = callback;
    }
    public void BindDoubleClickEvent(UIEventListener.VoidDelegate callback)
    {
        UIEventListener.Get(gameObject).onDoubleClick = callback;
    }
    public void BindPressEvent(UIEventListener.BoolDelegate callback)
    {
        UIEventListener.Get(gameObject).onPress = callback;
    }
    /// <summary>
    /// 按钮效果
    /// </summary>
    /// <param name="bValue"></param>
    public void SetEffect(bool bValue = false, bool isCloseCollider = true)
    {
        // Passing false, the default, changes nothing and does not undo an earlier effect;
        // ClearEffect does that.
        if (!bValue)
        {
            return;
        }
        else
        {
            enable = false;
            button.SetState(UIButtonColor.State.Disabled, true);
            if (isCloseCollider)
            {
                // This method and ClearEffect expect a BoxCollider on the button's object.
                button.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    public void ClearEffect()
    {
        enable = true;
        // Re-enables the collider even when SetEffect left it on.
        button.GetComponent<BoxCollider>().enabled = true;
        button.SetState(UIButtonColor.State.Normal, true);
    }

    private string m_sNormalSprite = string.Empty;

    void Awake()
    {
        m_sNormalSprite = background;
    }

    public void SetBtnSprState(UIButtonColor.State state)
    {
        // Pressed saves the current normal sprite (unless the pressed one is already shown) before
        // swapping in the pressed one. Any other state restores the saved sprite.
        if (state == UIButtonColor.State.Pressed)
        {
            // With normal "a" and pressed "b": Pressed saves "a" and shows "b"; a second Pressed
            // keeps the saved "a"; Normal shows "a" again.
            if (background != pressedSprite)
            {
                m_sNormalSprite = background;
            }
            background = pressedSprite;
        }
        else
        {
            background = m_sNormalSprite;
        }
    }

    public void SetSpriteAtlas(UIAtlas atlas)
    {
        backSprite.atlas = atlas;
    }

    /// <summary>
    /// Reads and writes the colour of backSprite, the same sprite whose atlas SetSpriteAtlas
    /// changes.
    /// </summary>
    public Color SetSpriteColor
    {
        get { return backSprite.color; }
        set { backSprite.color = value; }
    }

    public UISprite BackSprite
    {
        get { return backSprite; }
        set { backSprite = value; }
    }
}
