/*
 * Wraps an NGUI UISprite. It records the sprite's size at Awake as the base for SetScale, forwards
 * common properties, and can copy itself under the same parent.
 */
using UnityEngine;

public class TUISprite : TUIControlBase {

    public UISprite sprite;

    private int m_nBeginningWidth;
    private int m_nBeginningHeight;

    void Awake()
    {
        if (sprite == null)
        {
            sprite = transform.GetComponent<UISprite>();
        }
        m_nBeginningWidth = sprite.width;
        m_nBeginningHeight = sprite.height;
    }

    public float alpha
    {
        get
        {
            return sprite.color.a;
        }
        set
        {
            // Only alpha changes; the RGB tint is kept.
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
        }
    }

    public int width
    {
        get { return sprite.width; }
        set { sprite.width = value; }
    }

    public int height
    {
        get { return sprite.height; }
        set { sprite.height = value; }
    }

    public UIAtlas atlas
    {
        get { return sprite.atlas; }
        set { sprite.atlas = value; }
    }

    public string spriteName
    {
        get { return sprite.spriteName; }
        set 
        { 
            sprite.spriteName = value;
            // A null or empty name also disables the sprite, and any non-empty name enables it
            // again.
            if (string.IsNullOrEmpty(value))
            {
                sprite.enabled = false;
            }
            else if (sprite != null)
            {
                sprite.enabled = true;
            }
        }
    }

    /// <summary>
    /// Toggles this wrapper component, not the sprite.
    /// </summary>
    public bool enable
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public void SetScale(float fValue)
    {
        // Negative factors are ignored; zero is allowed.
        if (fValue < 0){
            return;
        }
        // Scales from the Awake size, not the current one, and truncates: 75 at 0.5 gives 37.
        sprite.width = (int)(m_nBeginningWidth * fValue);
        sprite.height = (int)(m_nBeginningHeight * fValue);
    }

    public TUISprite Clone()
    {
        GameObject obj = Object.Instantiate(gameObject);
        Transform parent = gameObject.transform.parent;
        if (obj != null && parent != null)
        {
            Transform xform = obj.transform;
            // Local position, rotation and scale are reset after reparenting; without a parent the
            // copy is left where Instantiate put it.
            xform.parent = parent.transform;
            xform.localPosition = Vector3.zero;
            xform.localRotation = Quaternion.identity;
            xform.localScale = Vector3.one;
        }
        return obj.GetComponent<TUISprite>();
    }
}
