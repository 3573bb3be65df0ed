/*
 * Builds and refreshes rows under an NGUI UITable. Each row is a child cloned from itemPrefab,
 * paired with a TUIGridItem from the create delegate and kept in listItem in child order. Count
 * follows listItem's size. BindCreateItemEvent must come before any row is made, since rows call
 * the delegate without a check, and it rebuilds Count rows at once. SetCount then grows or shrinks
 * the list, adding one row per frame while active, and RefreshAll refreshes rows at once or one
 * per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TUITableView : MonoBehaviour
{
    public delegate TUIGridItem CreateDelegateTableItem();

    /// <summary>
    /// item的预制体
    /// </summary>
    [Tooltip("item的预制体")]
    public GameObject itemPrefab = null;

    public UIPanel uiPanel = null;

    public UIScrollView m_scrollView = null;

    public UITable table = null;
    /// <summary>
    /// 默认listitem个数
    /// </summary>
    [Tooltip("默认listitem个数")]
    public int Count;

    /// <summary>
    /// World y at which a new row is placed before the table repositions it; 0 leaves it where
    /// AddChild puts it.
    /// </summary>
    public int ItemYAxis = 1000;

    private CreateDelegateTableItem onCreateItem;

    private ArrayList listItem = new ArrayList();

    /// <summary>
    /// The count asked for by the last InitCreateItem or SetCount; -1 until then.
    /// </summary>
    private int m_nLastShowItemCount = -1;

    public delegate void RefreshDelegateTableItem(int index);

    private RefreshDelegateTableItem onRefreshItem;

    //创建GridItem
    public void InitCreateItem()
    {
        DestroyChildren();
        AddGridItem(Count);
        this.enabled = true;
        m_nLastShowItemCount = Count;
    }

    public TUIGridItem GetItemByIndex(int index)
    {
        // Indexes at or past the row count give null.
        if (listItem.Count <= index)
        {
            return null;
        }
        return (TUIGridItem)listItem[index];
    }

    public void BindCreateItemEvent(CreateDelegateTableItem delegateItem)
    {
        onCreateItem = delegateItem;
        InitCreateItem();
    }

    public void BindRefreshItemEvent(RefreshDelegateTableItem delegateItem)
    {
        onRefreshItem = delegateItem;
    }

    public void RefreshAll(params object[] objs)
    {
        // Coroutines cannot start on an inactive object, so rows are refreshed at once there.
        if (!gameObject.activeInHierarchy)
        {
            RefreshAllItem(objs);
            return;
        }
        StartCoroutine(RefreshAllItemByCoroutine(objs));
    }

    public void RefreshAllItem(params object[] objs)
    {
        for (int index = 0; index < listItem.Count; index++)
        {
            TUIGridItem item = listItem[index] as TUIGridItem;
            // A bound refresh delegate takes over; rows refresh themselves only when none is
            // bound.
            if (onRefreshItem != null)
            {
                onRefreshItem(index);
            }
            else
            {
                item.Refresh(index, objs);
            }
        }
    }

    private IEnumerator RefreshAllItemByCoroutine(params object[] objs)
    {
        int nRefreshBeginIndex = 0;
        while (nRefreshBeginIndex <= listItem.Count - 1)
        {
            TUIGridItem item = listItem[nRefreshBeginIndex] as TUIGridItem;
            if (onRefreshItem != null)
            {
                onRefreshItem(nRefreshBeginIndex);
            }
            else
            {
                item.Refresh(nRefreshBeginIndex, objs);
            }
			nRefreshBeginIndex++;
            // One row per frame, so 20 rows take 20 frames.
            yield return null;
        }
    }

    public void DestroyChildren()
    {
        listItem.Clear();
        NGUITools.DestroyChildren(table.gameObject.transform);
    }

    /// <summary>
    /// 设置列表数目（调用方不需要自己写scrollView的restPosition，table的reposition）
    /// </summary>
    /// <param name="nCount"></param>
    public void SetCount(int nCount)
    {
        // Runs again for the same count when a staged add was cut short, e.g. by deactivation.
        if (m_nLastShowItemCount == nCount && Count == nCount)
        {
            return;
        }
        // Stops any staged add or refresh still running, so it cannot add rows past the new count.
        StopAllCoroutines();
        // Works from the rows that exist: with 8 rows, asking for 5 destroys the last 3, and
        // asking for 10 adds 2.
        if (Count > nCount)
        {
            DestroyGridItem(Count - nCount);
        }
        else
        {
            AddGridItem(nCount - Count, gameObject.activeInHierarchy);
        }
        m_nLastShowItemCount = nCount;
    }

    private void DestroyGridItem(int nCount)
    {
        if (nCount <= 0)
        {
            return;
        }

        int totalCount = Count;

        for (int i = 0; i < nCount; i++)
        {
            // Removes from the end: with Count 5 and nCount 2, children 4 then 3 go.
            // DestroyImmediate detaches each at once, so the next index is still valid.
            Transform childTransform = table.transform.GetChild(totalCount - i - 1);
            listItem.RemoveAt(totalCount - i - 1);
            NGUITools.DestroyImmediate(childTransform.gameObject);
            Count = listItem.Count;
        }
    }

    //默认直接添加
    private void AddGridItem(int nCount, bool bAddByCoroutine = false)
    {
        if (nCount <= 0)
        {
            return;
        }
        if (bAddByCoroutine)
        {
            StartCoroutine(AddGridItemByCoroutine(nCount));
            return;
        }
        AddGridItemByImmediate(nCount);
    }

    private IEnumerator AddGridItemByCoroutine(int nCount)
    {
        for (int index = 0; index < nCount; index ++)
        {
            AddGridItemOnce();
            // No wait after the last row, so the final add finishes on its own frame.
            if (index != nCount -1)
            {
                yield return null;
            }
        }
    }

    private void AddGridItemByImmediate(int nCount)
    {
        for (int index = 0; index < nCount; index++)
        {
            AddGridItemOnce();
        }
    }

    private void AddGridItemOnce()
    {
        int nGridIndex = listItem.Count;
        GameObject child = NGUITools.AddChild(table.gameObject, itemPrefab);
        child.SetActive(true);
        if (ItemYAxis != 0)
        {
            child.transform.position = new Vector3(0, ItemYAxis, 0);
        }
        // Appends the 1-based row number, so the third row's name ends in 3.
        child.name += ++nGridIndex;
        TUIGridItem item = onCreateItem();
        // A null item leaves the child under the table but outside listItem, and Count does not
        // grow.
        if (item != null)
        {
            item.SetItemPanel(child.name, child);
            item.InitGridItem();
            listItem.Add(item);
        }
        // Repositions after each row so that staged adds are laid out as they arrive.
        table.Reposition();
        Count = listItem.Count;
    }
}
