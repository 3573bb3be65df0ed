/*
 * 
 * 
 * ======================
 * 列表控件中委托类接口声明
 * 
 **/


public delegate TUIListItem CreateDelegateListItem();

public interface TUIListItem
{
	void InitListItem();
	/// <summary>
	/// Takes the item's index plus optional extra arguments whose meaning each implementer decides.
	/// </summary>
	void Refresh(int index, params object[] objs);
	void SetItemPanel(string name, UnityEngine.GameObject obj);
}
