/*
 * Wraps an NGUI UILabel as a TUIControlBase. It passes the label's properties through and can fill
 * the text from a numeric text id looked up with TwKVconfig.GetStrById.
 */
using UnityEngine;
using RalriVik;

public class TUILabel : TUIControlBase
{
    public UILabel label;

    /// <summary>
    /// A serialized backing field, so an id set on a prefab or scene object survives until Awake
    /// applies it.
    /// </summary>
    [HideInInspector]
    public int _textId;
    public int textId
    {
        get { return _textId; }
        // A nonzero id replaces the label text with the string looked up for it. Setting 0 stores
        // the id and leaves the current text as it is.
        set
        {
            _textId = value;
            if (textId != 0)
            {
                text = TwKVconfig.GetStrById(_textId);
            }
        }
    }

    public int m_Width
    {
        get { return label.width; }
    }

    public int m_Height
    {
        get { return label.height; }
    }


    public UIFont bitmapFont
    {
        get { return label.bitmapFont; }
        set { label.bitmapFont = value; }
    }

    public Font trueTypeFont
    {
        get { return label.trueTypeFont; }
        set { label.trueTypeFont = value; }
    }

    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }

    public int fontsize
    {
        get { return label.fontSize; }
        set { label.fontSize = value; }
    }

    public Color textcolor
    {
        get { return label.color; }
        set { label.color = value; }
    }

    public FontStyle fontStyle
    {
        get { return label.fontStyle; }
        set { label.fontStyle = value; }
    }

    public bool supportEncoding
    {
        get { return label.supportEncoding; }
        set { label.supportEncoding = value; }
    }

    public bool multiLine
    {
        get { return label.multiLine; }
        set { label.multiLine = value; }
    }

    /// <summary>
    /// Unlike the enable property of TUIInput, this toggles the wrapped label, not this component.
    /// </summary>
    public bool enable
    {
        get { return label.enabled; }
        set { label.enabled = value; }
    }

    public int maxLineCount
    {
        get { return label.maxLineCount; }
        set { label.maxLineCount = value; }
    }

    public TUILabel Clone()
    {
        return Clone<TUILabel>();
    }

    /// <summary>
    /// Assigns the stored id to itself so the setter runs once at startup and loads the text for a
    /// serialized id.
    /// </summary>
    void Awake()
    {
        textId = textId;
    }
}
