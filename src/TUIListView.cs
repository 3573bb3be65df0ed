/*
 * A simpler list than TUIGridView. It builds TUIListItem objects in an NGUI UIGrid from itemPrefab
 * and a factory bound through BindCreateItemEvent, and adds or removes all requested items in a
 * single call. Changes only set flags, which Update and LateUpdate consume. Colliders are rebuilt
 * once the grid is disabled. After RefreshAll, the panel stops being static for one frame so the
 * changed widgets are redrawn.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// @ Function: UIGrid封装
/// @ Referring to NGUI
/// </summary>

public class TUIListView : MonoBehaviour
{
    public UIScrollView scrollView;
    public UIScrollBar scorllBar;
    public UIGrid grid;

    [Tooltip("item的预制体")]
    public GameObject itemPrefab;//grid布局的item预制体

    [Tooltip("默认listitem个数")]
    public int Count = 0;//grid布局的item个数

    ArrayList listItem = new ArrayList();//存储Grid的每个listItem，暂时只支持GridItem继承吧

    private CreateDelegateListItem onCreateItem;//item创建委托
    private RefreshDelegateListItem onRefreshItem;//item刷新委托

    /// <summary>
    /// Set after any init, add or remove. Update clears it once the grid is disabled and the
    /// colliders have been rebuilt.
    /// </summary>
    bool m_UpdateGridCollider = false;
    /// <summary>
    /// Set by RefreshAll. Update unfreezes and refreshes the panel, and LateUpdate freezes it again
    /// in the same frame.
    /// </summary>
    bool m_bWidgetChange = false;

    /// <summary>
    /// 初始化刷新
    /// </summary>
    public void InitCreateItem()
    {
        DestroyChildren();
        // Asks the grid to lay out its children again before the new children are added.
        grid.repositionNow = true;
        AddListItem(Count);
        SetTop();
        this.enabled = true;
        m_UpdateGridCollider = true;
    }

    /// <summary>
    /// 添加ListItem
    /// </summary>
    /// <param name="nCount"></param>
    public void AddListItem(int nCount)
    {
        if (nCount <= 0)
        {
            return;
        }

        int nOldCount = listItem.Count;

        for (int i = 0; i < nCount; ++i)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab);
            // Here the name suffix is 0-based, so the third item gets 2.
            int index = nOldCount + i;
            go.name = go.name + index;
            // The factory's result is used without a null check, so the factory must return an
            // item.
            TUIListItem item = onCreateItem();
            item.SetItemPanel(go.name, go);
            item.InitListItem();
            listItem.Add(item);
        }

        Count = listItem.Count;

        m_UpdateGridCollider = true;
    }

    /// <summary>
    /// 删除Portrait
    /// </summary>
    /// <param name="nCount"></param>
    public void DestroyListItem(int nCount)
    {
        if (nCount <= 0)
        {
            return;
        }

        // Removes from the end, child and list entry at the same index. With 4 items and nCount 2,
        // index 3 and then index 2 are removed.
        int nItemCount = listItem.Count - 1;
        for (int i = 0; i < nCount; ++i)
        {
            Transform trans = grid.GetChild(nItemCount - i);
            listItem.RemoveAt(nItemCount - i);
            NGUITools.Destroy(trans);
        }
        Count = listItem.Count;

        m_UpdateGridCollider = true;
    }

    public void SetCount(int nCount)
    {
        // Only Count is compared. Adds here are immediate, so no staged add can leave the count
        // short.
        if (Count == nCount)
        {
            return;
        }
        grid.repositionNow = true;
        if (Count > nCount)
        {
            DestroyListItem(Count - nCount);
        }
        else
        {
            AddListItem(nCount - Count);
        }
        SetTop();
    }

    protected virtual void Update()
    {
        // Rebuilds the widget colliders only after the grid has been disabled, and only once per
        // change.
        if (!grid.enabled && m_UpdateGridCollider)
        {
            NGUITools.UpdateWidgetCollider(grid.gameObject);
            m_UpdateGridCollider = false;
        }
        if (m_bWidgetChange)
        {
            // Lets the panel pick up widget changes for this frame; LateUpdate makes it static
            // again.
            scrollView.panel.widgetsAreStatic = false;
            scrollView.panel.Refresh();
        }
    }

    protected virtual void LateUpdate()
    {
        if (m_bWidgetChange)
        {
            m_bWidgetChange = false;
            scrollView.panel.widgetsAreStatic = true;
        }
    }

    /// <summary>
    /// 删除所有的子节点
    /// </summary>
    public void DestroyChildren()
    {
        listItem.Clear();

        NGUITools.DestroyChildren(grid.gameObject.transform);
    }


    public TUIListItem GetItemByIndex(int index)
    {
        if (listItem.Count <= index)
        {
            return null;
        }

        return listItem[index] as TUIListItem;
    }

    /// <summary>
    /// 刷新方法
    /// </summary>
    public void RefreshAll(params object[] objs)
    {
        int index = 0;
        // Each callback or item receives its position in listItem as its index.
        foreach (TUIListItem item in listItem)
        {
            if (onRefreshItem != null)
            {
                onRefreshItem(index);
            }
            else
            {
                item.Refresh(index, objs);
            }
            index++;
        }
        m_bWidgetChange = true;
    }

    //委托
    public delegate void RefreshDelegateListItem(int index);

    /// <summary>
    /// 绑定创建函数
    /// @ Delegate函数类似java的接口，类似设计模式里的模板模式
    /// </summary>
    /// <param name="delegateItem"></param>
    public void BindCreateItemEvent(CreateDelegateListItem delegateItem)
    {
        onCreateItem = delegateItem;
        InitCreateItem();
    }

    /// <summary>
    /// 绑定带刷新函数
    /// </summary>
    /// <param name="delegateItem"></param>
    public void BindRefreshItemEvent(RefreshDelegateListItem delegateItem)
    {
        onRefreshItem = delegateItem;
    }

    public int GetCount()
    {
        return Count;
    }

    /// <summary>
    /// Grows the list by nCount through SetCount, which also scrolls back to the top.
    /// </summary>
    public void AddChild(int nCount = 1)
    {
        SetCount(Count + nCount);
    }


    /// <summary>
    /// 设置到顶部
    /// </summary>
    public void SetTop()
    {
        NavigateTo(0);
    }

    /// <summary>
    /// 设置到低端
    /// </summary>
    public void SetButtom()
    {
        int nItemCount = listItem.Count;
        NavigateTo(nItemCount - 1);
    }

    /// <summary>
    /// 移动到指定index的item位置
    /// </summary>
    /// <param name="nIndex"></param>
    public void NavigateTo(int nIndex, bool bCenter = false)
    {

        int nChildCount = grid.GetChildList().Count;

        if (nChildCount != listItem.Count)
        {
            return;
        }

        if (nIndex < 0 || nIndex > nChildCount - 1)
        {
            return;
        }

        // scorllBar must be assigned, because this method has no null check. With 4 items, index 3
        // gives 3 / 3 = 1, the bottom; a single item gives 0.
        if (nChildCount <= 1)
        {
            scorllBar.value = 0;
        }
        else
        {
            scorllBar.value = (float)nIndex / (nChildCount - 1);
        }

        scrollView.UpdatePosition();
    }
}
