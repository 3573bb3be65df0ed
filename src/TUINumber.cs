/*
 * Shows a string of digits as a row of sprites centred on this object. Each character c is drawn
 * with the atlas sprite named nName followed by c, sized to that sprite. Setting value rebuilds
 * the row. Sprite objects are created as needed and kept, and any beyond the string's length are
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 专门显示数字的类
/// 先只处理中间对齐
/// </summary>
public class TUINumber : TUIControlBase
{
    public UISprite sprite;
    public string nName;

    /// <summary>
    /// The value must not be null: Refresh reads its length and characters.
    /// </summary>
    private string _value;
    public string nValues=string.Empty;

    List<UISprite> listNumbers = new List<UISprite>();

    public string value
    {
        get { return _value; }
        set
        {
            _value = value;
            Refresh();
        }
    }

    private void Refresh()
    {
        //长度相差处理
        SetLenght();
        float allWidth = 0;
        for (int i = 0; i < listNumbers.Count; i++)
        {
            UISprite num = listNumbers[i];
            // Hides sprites left over from a longer earlier value instead of destroying them.
            if (i >= value.Length)
            {
                //隐藏
                num.gameObject.SetActive(false);
            }
            else
            {
                num.gameObject.SetActive(true);
                char ch = value[i];
                num.spriteName = nName + ch;
                // Each digit takes its own atlas size, so digits of different widths still sit
                // side by side.
                num.width = num.GetAtlasSprite().width;
                num.height = num.GetAtlasSprite().height;
                allWidth += num.width;
            }
        }

        //设置位置
        float startX = -allWidth / 2;
        float offset = 0;
        for (int i = 0; i < value.Length; i++)
        {
            UISprite num = listNumbers[i];
            num.transform.localPosition = new Vector2(startX + offset, 0);
            offset += num.width;
        }
    }

    /// <summary>
    /// The sprite on this object only supplies the atlas. Destroy is deferred to the end of the
    /// frame, so the value assignment below can still read its atlas. nValues is empty by default,
    /// which shows nothing.
    /// </summary>
    void Awake()
    {
        if (sprite == null)
            sprite = transform.GetComponent<UISprite>();
        Destroy(sprite);

        value = nValues;
    }

    public void SetLenght()
    {
        // Only ever grows the pool of sprites, never shrinks it.
        while (listNumbers.Count < value.Length)
        {
            listNumbers.Add(createNumber());
        }
    }

    public UISprite createNumber()
    {
        GameObject go = new GameObject("n");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        UISprite unum = go.AddComponent<UISprite>();
        unum.atlas = sprite.atlas;
        unum.transform.localScale = (Vector3.one);
        // A left pivot makes each position the sprite's left edge, which the centring step relies
        // on.
        unum.pivot = UIWidget.Pivot.Left;
        unum.type = UIBasicSprite.Type.Tiled;
        return unum;
    }

    public TUINumber Clone()
    {
        return Clone<TUINumber>();
    }
}
