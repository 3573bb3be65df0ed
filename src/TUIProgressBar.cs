/*
 * Drives an NGUI progress bar whose value can glide toward a target instead of jumping, and whose
 * foreground sprite can be switched among styles captured at Awake. The value setter always
 * records the target and applies it at once unless animation is on for that direction. While
 * mChangeAnim is on, Update moves the bar toward the target at mAnimSpeed units per second.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 进度条管理，可以用来做血量,多种类型
/// </summary>
public class TUIProgressBar : MonoBehaviour
{
    private UISlider slider;
    public UIProgressBar progressBar;

    public bool mChangeAnim;

    /// <summary>
    /// 绘图定义
    /// </summary> 
    public UISprite[] progressBarStyles;
    /// <summary>
    /// 样式集合
    /// </summary>
    public List<SpriteInfo> styles;

    public void Awake()
    {
        // The bar is cast to UISlider, so progressBar must hold a slider. The fill direction
        // checks in value and the styleValue setter read it through slider.
        slider = (UISlider)progressBar;
        styles = new List<SpriteInfo>();
        // Copies the sprite name and colour of each style sprite once at startup, so later edits
        // to those sprites are not picked up.
        for (int i = 0; i < progressBarStyles.Length; i++)
        {
            styles.Add(new SpriteInfo() { spriteName = progressBarStyles[i].spriteName, color = progressBarStyles[i].color });
        }
    }
    /// <summary>
    /// 有时候数据变化太快，我们只取平滑的曲线
    /// </summary>

    private void Update()
    {

        // Steps toward the target and clamps so it never overshoots. For example, with the bar at
        // 0.8, a target of 0.5, speed 1 and a 0.1 s frame, the bar goes to 0.7, and the clamp
        // stops it exactly at 0.5.
        if (mChangeAnim && value != progressBar.value)
        {
            float val = 0;
            //加值
            if (value > progressBar.value)
            {
                val = progressBar.value + Time.deltaTime * mAnimSpeed;
                if (val > value)
                {
                    val = value;
                }
            }//减值
            else if (value < progressBar.value)
            {
                val = progressBar.value - Time.deltaTime * mAnimSpeed;
                if (val < value)
                {
                    val = value;
                }
            }
            progressBar.value = val;
        }
    }


    /// <summary>
    /// 对外丢接口
    /// </summary>
    public UISlider m_UISlider
    {
        get { return slider; }
    }

    /// <summary>
    /// 该回调在进度条拖拽结束时执行
    /// </summary>
    public void BindDragFinishedEvent(UIProgressBar.OnDragFinished callback)
    {
        progressBar.onDragFinished = callback;
    }
    /// <summary>
    /// 当进度条的值发生变化时，会调用该回调
    /// </summary>
    public void BindChangeEvent(EventDelegate.Callback callback)
    {
        EventDelegate.Add(progressBar.onChange, callback);
    }

    /// <summary>
    /// 进度条的百分比值，范围0-1
    /// </summary>
    private float _value;
    public float value
    {
        get { return _value; }
        set
        {
            //设置变化方式特别现象
            bool HPchg = slider.fillDirection == UIProgressBar.FillDirection.LeftToRight && value > _value;
            bool MPchg = slider.fillDirection == UIProgressBar.FillDirection.RightToLeft && value < _value;
            if (!mChangeAnim || HPchg || MPchg)
            {
                progressBar.value = value;
            }
            // Always stores the target, which Update keeps moving toward.
            this._value = value;
        }
    }

    /// <summary>
    /// 进度条的透明度，范围0-1
    /// </summary>
    public float alpha
    {
        get { return progressBar.alpha; }
        set { progressBar.alpha = value; }
    }

    /// <summary>
    /// 进度条的填充方式，范围为从左到右，从右到左，从下到上和从上到下
    /// </summary>
    public UIProgressBar.FillDirection fillDirection
    {
        get { return progressBar.fillDirection; }
        set { progressBar.fillDirection = value; }
    }
    /// <summary>
    /// 血条样式的改变
    /// styleValue 0:HP  1:MP  2:Star
    /// </summary>
    private int _styleValue;
    public int styleValue
    {
        get { return _styleValue; }
        set
        {
            // Values at or past the style count, or naming a null entry, are ignored and the
            // current style stays.
            if (styles.Count > value && styles[value] != null)
            {
                this._styleValue = value;
                // Applied only when the slider's foreground widget is a UISprite.
                UISprite sprite = slider.foregroundWidget as UISprite;
                if (sprite)
                {
                    sprite.spriteName = styles[value].spriteName;
                    sprite.color = styles[value].color;
                }
            }
        }
    }
    public int styleMax
    {
        // Counts the style sprites, which matches styles once Awake has run.
        get { return progressBarStyles.Length; }
    }

    /// <summary>
    /// 是否显示进度条
    /// </summary>
    public bool enable
    {
        // Disabling this component also stops the Update animation, leaving the bar wherever it
        // currently is.
        get { return enabled; }
        set { enabled = value; }
    }
    /// <summary>
    /// 显示变化的速度
    /// </summary>
    public float mAnimSpeed = 1f;
    /// <summary>
    /// 集合的操作类
    /// </summary>
    public class SpriteInfo
    {
        public string spriteName;
        public Color color;
    }
}
