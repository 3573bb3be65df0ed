using AnimationOrTween;
using UnityEngine;
/// <summary>
/// 类别。
/// </summary>
public enum ANIMATION_TYPE
{
    /// <summary>
    /// 没有。
    /// </summary>
    NONE,
    /// <summary>
    /// 大变小。
    /// </summary>
    BigToSmall,
    /// <summary>
    /// 小变大。
    /// </summary>
    SmallToBig
}
