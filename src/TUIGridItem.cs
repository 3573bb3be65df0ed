/*
 * 
 * 
 * ======================
 * GridView中的委托接口声明类
 * 
 **/


public interface TUIGridItem
{
    void InitGridItem();
    /// <summary>
    /// Takes the item's index and optional extra arguments used to redraw it.
    /// </summary>
    void Refresh(int index, params object[] objs);
    void SetItemPanel(string name, UnityEngine.GameObject obj);
}
