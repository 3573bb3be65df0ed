/// <summary>
/// 分页控件中Item 的接口
/// </summary>
public interface TUIPageItem
{
    /// <summary>
    /// Mirrors TUIGridItem, differing only in the init method's name.
    /// </summary>
    void InitPageItem();
    void Refresh(int index, params object[] objs);
    void SetItemPanel(string name, UnityEngine.GameObject obj);
}
