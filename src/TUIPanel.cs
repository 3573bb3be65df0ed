/*
 * On Start, copies nSortOrder to this object's UIPanel unless it is the default -1.
 */
using UnityEngine;

public class TUIPanel : TUIBase
{
	public int nSortOrder = -1;

	void Start ()
	{
		if (nSortOrder != -1) 
		{
			UIPanel uiPanel = gameObject.GetComponent<UIPanel> ();
			if(uiPanel)
			{
				uiPanel.sortingOrder = nSortOrder;
			}
		}
	}	
}
