/*
 * Keeps a list of items inside an NGUI UIGrid. Each item instantiates itemPrefab and is paired
 * with a TUIGridItem returned by a caller-supplied factory. BindCreateItemEvent must come first:
 * it stores the factory and rebuilds Count items, and every later add calls that factory. SetCount
 * grows or shrinks the list, adding one item per frame while the object is active. RefreshAll and
 * WaitTimeRefreshAll visit the items in index order, through the bound refresh callback if there
 * is one, otherwise through each item's own Refresh. NavigateTo turns an item index into a scroll
 * bar value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// @ Function: UIGrid封装
/// @ Referring to NGUI
/// </summary>

public class TUIGridView : MonoBehaviour
{
    [Tooltip("item的预制体")]
    public GameObject itemPrefab;//grid布局的item预制体

    public UIPanel uiPanel;
    public UIScrollView m_scrollView;//滚动条位置
    public UIScrollBar m_scorllBar;
    public UIGrid grid;

    [Tooltip("默认listitem个数")]
    public int Count = 0;//grid布局的item个数

    /// <summary>
    /// Holds the items in the order their children were added to the grid. NavigateTo does nothing
    /// while this count differs from the grid's child count.
    /// </summary>
    private ArrayList listItem = new ArrayList();//存储Grid的每个listItem，暂时只支持GridItem继承吧

    private int m_nLeftCount = -1;

    private CreateDelegateGridItem onCreateItem;//item创建委托
    private RefreshDelegateGridItem onRefreshItem;//item刷新委托

    [SerializeField, HideInInspector()]
    public bool m_bSlide = true;
    [Header("手动排序间隔")]
    public int m_HandleSort_JianGe;//手动排序间隔

    /// <summary>
    /// The count last requested through SetCount or InitCreateItem. Together with Count it lets a
    /// repeated request be skipped.
    /// </summary>
    private int m_nLastShowItemCount = -1;

    //委托
    public delegate TUIGridItem CreateDelegateGridItem();
    public delegate void RefreshDelegateGridItem(int index);

    [Header("是否自动开启自动排列功能")]
    public bool isOpenUIGrid = true;
    /// <summary>
    /// New items are placed at this world Y before the grid lays them out. A value of 0 leaves them
    /// where AddChild put them.
    /// </summary>
    public int ItemYAxis = 1000;
    /// <summary>
    /// The delay between steps of the timed add and of WaitTimeRefreshAll. Only the four-argument
    /// SetCount changes it.
    /// </summary>
    private float m_waitTime = 0.5f;

    /// <summary>
    /// 初始化刷新
    /// </summary>
    public void InitCreateItem()
    {
        // Discards every item, then adds Count items synchronously, whether or not the object is
        // active.
        DestroyChildren();
        AddGridItem(Count);
        this.enabled = true;
        m_nLastShowItemCount = Count;
    }

    /// <summary>
    /// 通过索引获取item
    /// </summary>
    public TUIGridItem GetItemByIndex(int index)
    {
        // Returns null for an index at or past the end. The index must not be negative.
        if (listItem.Count <= index)
        {
            return null;
        }

        return listItem[index] as TUIGridItem;
    }

    /// <summary>
    /// 绑定创建函数
    /// @ Delegate函数类似java的接口，类似设计模式里的模板模式
    /// </summary>
    /// <param name="delegateItem"></param>
    public void BindCreateItemEvent(CreateDelegateGridItem delegateItem)
    {
        onCreateItem = delegateItem;
        InitCreateItem();
    }

    /// <summary>
    /// 绑定带刷新函数
    /// </summary>
    /// <param name="delegateItem"></param>
    public void BindRefreshItemEvent(RefreshDelegateGridItem delegateItem)
    {
        onRefreshItem = delegateItem;
    }

    /// <summary>
    /// 刷新方法
    /// </summary>
    public void RefreshAll(params object[] objs)
    {
        // Coroutines cannot start on an inactive object, so an inactive grid is refreshed at once.
        // An active grid is refreshed one item per frame.
        if (!this.gameObject.activeInHierarchy)
        {
            RefreshAllItem(objs);
        }
        else
        {
            StartCoroutine(RefreshAllItemByCoroutine(objs));
        }
    }
    public void RefreshAllItem(params object[] objs)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            TUIGridItem item = listItem[i] as TUIGridItem;
            // When a refresh callback is bound, the items' own Refresh is bypassed and objs is not
            // passed on.
            if (onRefreshItem != null)
            {
                onRefreshItem(i);
            }
            else
            {
                item.Refresh(i, objs);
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
            ++nRefreshBeginIndex;
            // Waits one frame per item. listItem.Count is read again on every pass, so items added
            // or removed meanwhile change where the loop ends.
            yield return null;
        }
    }
    /// <summary>
    /// 设置Item的个数
    /// </summary>
    /// <param name="nCount"></param>
    public void SetCount(int nCount)
    {
        // Asking for the same number twice does nothing, unless a staged add was cut short, for
        // example by deactivating the object, and left fewer items.
        if (m_nLastShowItemCount == nCount && Count == nCount)
        {
            return;
        }

        // Ends any staged add or refresh still running, so it cannot keep changing items after the
        // new count is applied.
        StopAllCoroutines();

        if (Count > nCount)
        {
            DestroyGridItem(Count - nCount);
        }
        else
        {
            // While active, items are added one per frame, so Count only reaches nCount when that
            // coroutine finishes.
            AddGridItem(nCount - Count, gameObject.activeInHierarchy);
        }
        m_nLastShowItemCount = nCount;
        SetTop();
    }

    /// <summary>
    /// ui动画的效果不走自己定义的集合
    /// </summary>
    public void SetCount(int nCount, int targetNumPlayNext, int moveHeight,float waitTime = 0.5f)
    {
        // Adds nCount more items on top of the existing ones, whatever Count is, and does not stop
        // other running coroutines.
        m_waitTime = waitTime;
        StartCoroutine(IE_AddGridItem(nCount, targetNumPlayNext, moveHeight, m_waitTime));
    }
    /// <summary>
    /// 流程控制
    /// </summary>
    /// <param name="nCount"></param>
    /// <param name="targetNumPlayNext"></param>
    /// <param name="moveHeight"></param>
    /// <param name="waitTime"></param>
    /// <returns></returns>
    IEnumerator IE_AddGridItem(int nCount, int targetNumPlayNext, int moveHeight, float waitTime = 0.5f)
    {
        // Adds one item every waitTime seconds. Each time the added total reaches the next
        // multiple of targetNumPlayNext, the panel springs up by another moveHeight. For example,
        // with nCount 7, targetNumPlayNext 3 and moveHeight 100, the panel moves to y 100 after
        // item 3 and to y 200 after item 6.
        int maxNumPlayNext = targetNumPlayNext;
        if (nCount <= 0)
        {
            yield return null;
        }
        int index = 0;
        int i = 0;
        while (i <= nCount - 1)
        {
            ++i;
            AddGridItemOnce();
            if (i >= nCount-1)
            {
                StopCoroutine(IE_AddGridItem(nCount, targetNumPlayNext, moveHeight, waitTime));
            }
            yield return new WaitForSeconds(waitTime);
            if (i >= targetNumPlayNext)
            {
                ++index;
                // Animates the panel to the target offset with a spring strength of 8.
                SpringPanel.Begin(uiPanel.cachedGameObject, new Vector3(0, (moveHeight* index)), 8);
                targetNumPlayNext += maxNumPlayNext;
            }
        }
    }
    /// <summary>
    /// 等待时间刷新
    /// </summary>
    /// <param name="objs"></param>
    public void WaitTimeRefreshAll(params object[] objs)
    {
        StartCoroutine(IE_RefreshAllItem(objs));
    }
    /// <summary>
    /// Refreshes one item every m_waitTime seconds, in index order, using the same choice between
    /// callback and item as RefreshAllItem.
    /// </summary>
    private IEnumerator IE_RefreshAllItem(params object[] objs)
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
            if (nRefreshBeginIndex >= listItem.Count - 1)
            {
                StopCoroutine(IE_RefreshAllItem());
            }
            nRefreshBeginIndex++;
            yield return new WaitForSeconds(m_waitTime);
        }
    }



    /// <summary>
    /// 添加GridItem
    /// </summary>
    /// <param name="nCount"></param>
    private void AddGridItem(int nCount, bool bAddByCoroutine = false)
    {
        if (nCount <= 0)
        {
            return;
        }

        // Only SetCount asks for a staged add; InitCreateItem always adds immediately.
        if (bAddByCoroutine)
        {
            StartCoroutine(AddGridItemByCoroutine(nCount));
        }
        else
        {
            AddGridItemByImmediate(nCount);
        }
    }
    private IEnumerator AddGridItemByCoroutine(int nCount)
    {
        int index = 0;
        while (index < nCount)
        {
            AddGridItemOnce();
            // There is no wait after the last item, so nCount 3 takes three frames: add, wait,
            // add, wait, add.
            if (index != nCount - 1)
            {
                yield return null;
            }
            ++index;
        }
    }
    private void AddGridItemByImmediate(int nCount)
    {
        for (int i = 0; i < nCount; ++i)
        {
            AddGridItemOnce();
        }
    }
    private void AddGridItemOnce()
    {
        int nOldCount = listItem.Count;

        // Creates the visual child under the grid. The name suffix is the item's 1-based position,
        // so the fourth item gets 4.
        GameObject child = NGUITools.AddChild(grid.gameObject, itemPrefab);
        child.SetActive(true);
        if (ItemYAxis!=0)
        {
            child.transform.position = new Vector3(0, ItemYAxis,0);
        }
        
        child.name = child.name + (++nOldCount);
        // The factory supplies the logic object for the new child. If it returns null, the child
        // stays in the grid without an entry in listItem.
        TUIGridItem item = onCreateItem();
        if (item != null)
        {
            item.SetItemPanel(child.name, child);
            item.InitGridItem();
            listItem.Add(item);
        }
        // Lays the grid out again after every single add. With isOpenUIGrid off, new children keep
        // the position set above.
        if (isOpenUIGrid)
        {
            grid.Reposition();
        }
        // Keeps Count equal to the number of stored items after every add.
        Count = listItem.Count;
    }

    /// <summary>
    /// 删除Portrait
    /// </summary>
    /// <param name="nCount"></param>
    private void DestroyGridItem(int nCount)
    {
        if (nCount <= 0)
        {
            return;
        }

        // Removes from the end, taking the grid child and the list entry at the same index. For
        // example, Count 5 and nCount 2 remove index 4, then index 3. Immediate destruction means
        // the SetTop that follows already sees the reduced child count.
        int nItemCount = Count - 1;
        for (int i = 0; i < nCount; ++i)
        {
            Transform trans = grid.GetChild(nItemCount - i);
            listItem.RemoveAt(nItemCount - i);
            NGUITools.DestroyImmediate(trans.gameObject);
            Count = listItem.Count;
        }
    }

    /// <summary>
    /// 删除所有的子节点
    /// </summary>
    public void DestroyChildren()
    {
        // Empties the item list and destroys every child of the grid. Count is not changed here.
        listItem.Clear();
        NGUITools.DestroyChildren(grid.gameObject.transform);
    }
    
    /// <summary>
    /// 获取滚动条的进度
    /// </summary>
    public float GetScrollValue()
    {
        // Reports 0 when no scroll bar is assigned.
        return (m_scorllBar != null) ? m_scorllBar.value : 0;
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
        // With no items this passes -1, which NavigateTo ignores.
        NavigateTo(nItemCount - 1);
    }

    /// <summary>
    /// 移动到指定index的item位置
    /// </summary>
    /// <param name="nIndex"></param>
    public void NavigateTo(int nIndex, bool bCenter = false)
    {
        // With m_bSlide off, every navigation call, including SetTop, does nothing.
        if (!m_bSlide)
        {
            return;
        }

        int nChildCount = grid.GetChildList().Count;

        // The index-to-fraction mapping assumes one child per item, so it is skipped while the two
        // counts differ.
        if (nChildCount != listItem.Count)
        {
            return;
        }

        if (nIndex < 0 || nIndex > nChildCount - 1)
        {
            return;
        }

        if (m_scorllBar == null)
        {
            return;
        }

        if (nChildCount <= 1)
        {
            m_scorllBar.value = 0;
        }
        else
        {
            // Spreads the indexes evenly over the bar's 0 to 1 range. With 5 items, index 2 gives
            // 2 / 4 = 0.5, and a single item gives 0. The scroll view is then moved to match the
            // bar.
            m_scorllBar.value = (float)nIndex / (nChildCount - 1);
        }

        m_scrollView.UpdatePosition();
    }
}
