using UnityEngine;

public enum DlgColliderMode
{
    NONE,           //[默认]关闭本窗口时，碰撞体是关闭的，即，不可点击;
    ALPHA_MASK,     //关闭本窗口时，碰撞体处于打开状态;
}

/// <summary>
/// 层级类型
/// </summary>
public enum DlgLayerType
{
    /// <summary>
    /// Values run 0 to 4 in this order, so reordering renumbers them.
    /// </summary>
    Normal,
    Fixed,
    PopUp,
    Special,
    BloodText,
}
