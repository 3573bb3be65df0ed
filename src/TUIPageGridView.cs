/*
 * Builds the pages of a UIPageScrollView from pageTemplate, each paired with a TUIPageItem from a
 * factory bound through BindCreateItemEvent. Only the current page and its two neighbours stay
 * active. Every Update reads the current page from the dots bar and, when it has changed, toggles
 * the pages and refreshes each active one. Count changes set m_bItemCountChange, and the next
 * Update brings the dots bar, colliders, scroll position and grid layout back in step. RefreshAll
 * refreshes pages one per frame and then unfreezes the panel for a frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// @ Function: UIGrid封装
/// @ Referring to NGUI
/// </summary>

public class TUIPageGridView : MonoBehaviour
{
    public UIPageScrollView scrollView;
    public GameObject pageTemplate;//pageView布局的module预制体
    public UIGrid grid;
    public UIScrollBar scorllBar;//指使页面切换的时候用到

    [Tooltip("默认listitem个数")]
    public int Count = 0;//grid布局的item个数

    [Tooltip("打开PageView的加载Item个数，剩下的将通过协方式添加")]
    public int BeginLoadCount = 1;
    ArrayList listItem = new ArrayList();//存储Grid的每个listItem


    CreateDelegatePageItem onCreateItem;//item创建委托

    bool m_UpdateGridCollider = false;
    bool m_bWidgetChange = false;
    /// <summary>
    /// Makes LateUpdate refreeze the panel only after an Update has refreshed it. RefreshAll's
    /// coroutine can raise m_bWidgetChange after Update has already run in that frame.
    /// </summary>
    bool m_bHasRefresh = false;
    bool m_bItemCountChange = false;

    /// <summary>
    /// -1 matches no real page, so the next Update always reapplies page activation. SetCount
    /// resets it for the same reason.
    /// </summary>
    private int m_nCurrentPageIndex = -1;
    private int m_nLastShowItemCount = -1;

    /// <summary>
    /// 委托
    /// </summary>
    /// <returns></returns>
    public delegate TUIPageItem CreateDelegatePageItem();

    /// <summary>
    /// 初始化刷新
    /// </summary>
    public void InitCreateItem()
    {
        DestroyChildren();
        // Clears the dots so they can be rebuilt for the new pages on the next Update.
        scrollView.dotsBar.Clear();
        AddPageItem(Count);
        m_nLastShowItemCount = Count;
    }

    protected virtual void Update()
    {
        if (!grid.enabled && m_UpdateGridCollider)
        {
            NGUITools.UpdateWidgetCollider(grid.gameObject);
            m_UpdateGridCollider = false;
        }

        if (m_bWidgetChange)
        {
            scrollView.panel.widgetsAreStatic = false;
            scrollView.panel.Refresh();
            m_bHasRefresh = true;
        }

        if (m_bItemCountChange)
        {
            // Applies a finished count change on the frame after it, so the dots, layout and
            // scroll position follow the new pages.
            ChangeItemCountOver();
        }

        DealPageItemActive();
    }

    protected virtual void LateUpdate()
    {
        if (m_bWidgetChange && m_bHasRefresh)
        {
            m_bWidgetChange = false;
            m_bHasRefresh = false;
            scrollView.panel.widgetsAreStatic = true;
        }
    }

    /// <summary>
    /// 通过索引获取pagitem
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public TUIPageItem GetItemByIndex(int index)
    {
        if (listItem.Count <= index)
        {
            return null;
        }

        return listItem[index] as TUIPageItem;
    }

    /// <summary>
    /// 绑定创建函数
    /// @ Delegate函数类似java的接口，类似设计模式里的模板模式
    /// </summary>
    /// <param name="delegateItem"></param>
    public void BindCreateItemEvent(CreateDelegatePageItem delegateItem)
    {
        onCreateItem = delegateItem;
        InitCreateItem();
    }

    /// <summary>
    /// 设置Item的个数,添加或者删除Page
    /// </summary>
    /// <param name="nCount"></param>
    public void SetCount(int nCount)
    {
        // A repeated request is skipped, unless a staged add left fewer pages than were asked for.
        if (m_nLastShowItemCount == nCount && Count == nCount)
        {
            return;
        }

        // Stops any staged add still running, so it cannot keep adding pages after the new count is
        // set; the difference is then taken from the pages that exist now.
        StopAllCoroutines();
        if (Count > nCount)
        {
            DestroyPageItem(Count - nCount);
        }
        else if (Count < nCount)
        {
            AddPageItem(nCount - Count, gameObject.activeInHierarchy);
        }
        else
        {
            // Equal counts here mean only the last requested count differed. The pages are already
            // right, so it only scrolls to the top and asks for a resync.
            SetTop();
            m_bItemCountChange = true;
        }
        m_nCurrentPageIndex = -1;
        m_nLastShowItemCount = nCount;
    }

    public int GetCount()
    {
        return Count;
    }

    public void AddChild(int nCount = 1)
    {
        SetCount(Count + nCount);
    }

    private void ChangeItemCountOver()
    {
        m_UpdateGridCollider = true;
        // Rebuilds the dots to match the page count, then returns to the first page.
        scrollView.dotsBar.MatchToPageView(Count);
        SetTop();
        m_bItemCountChange = false;
        grid.repositionNow = true;
    }

    /// <summary>
    /// 刷新方法
    /// </summary>
    public void RefreshAll(params object[] objs)
    {
        // Unlike TUIGridView, this always uses a coroutine, so the object must be active when it
        // is called.
        StartCoroutine(RefreshAllItemByCoroutine(objs));
    }

    private IEnumerator RefreshAllItemByCoroutine(params object[] objs)
    {
        int nRefreshBeginIndex = 0;

        while (nRefreshBeginIndex <= listItem.Count - 1)
        {
            TUIPageItem item = listItem[nRefreshBeginIndex] as TUIPageItem;
            item.Refresh(nRefreshBeginIndex, objs);
            ++nRefreshBeginIndex;

            yield return null;
        }
        m_bWidgetChange = true;
    }

    /// <summary>
    /// 处理Page的激活回收
    /// </summary>
    private void DealPageItemActive()
    {
        // For example, with page 3 current, children 2, 3 and 4 are activated and refreshed and
        // all others are deactivated; on page 0, only children 0 and 1 stay active. Children and
        // listItem must line up index for index.
        int nCurrentPageIndex = GetCurrentShowItemIndex();
        if (nCurrentPageIndex == m_nCurrentPageIndex)
        {
            return;
        }
        List<Transform> listTransform = grid.GetChildList();
        for (int i = 0; i < listTransform.Count; ++i)
        {
            bool bActive = (i == nCurrentPageIndex - 1) || (i == nCurrentPageIndex) || (i == nCurrentPageIndex + 1);
            listTransform[i].gameObject.SetActive(bActive);
            if (bActive)
            {
                TUIPageItem item = listItem[i] as TUIPageItem;
                item.Refresh(i);
            }
        }
        m_nCurrentPageIndex = nCurrentPageIndex;
    }

    /// <summary>
    /// 添加PageItem
    /// </summary>
    /// <param name="nCount"></param>
    private void AddPageItem(int nCount, bool bAddByCoroutine = false)
    {
        if (nCount <= 0)
        {
            return;
        }
        // Up to BeginLoadCount pages are created at once so the first screen is filled.
        AddPageItemByImmediate(nCount < BeginLoadCount ? nCount : BeginLoadCount);
        if (bAddByCoroutine)
        {
            // Whatever is left after the first batch follows. With nCount 5 and BeginLoadCount 1,
            // one page is created straight away and the remaining four follow, one per frame while
            // active.
            StartCoroutine(AddPageItemByCoroutine(nCount - BeginLoadCount));
        }
        else
        {
            AddPageItemByImmediate(nCount - BeginLoadCount);
        }
    }

    private void AddPageItemOnce()
    {
        int nOldCount = listItem.Count;

        GameObject child = NGUITools.AddChild(grid.gameObject, pageTemplate);
        child.name = child.name + (++nOldCount);
        TUIPageItem item = onCreateItem();
        item.SetItemPanel(child.name, child);
        item.InitPageItem();
        listItem.Add(item);

        int nShowIndex = GetCurrentShowItemIndex();
        // nOldCount is now the new page's 1-based number. The page stays active only if it is
        // within one of the page shown. With index 0 shown, pages numbered 1 and 2, at indexes 0
        // and 1, are active.
        child.SetActive(Mathf.Abs(nShowIndex + 1 - nOldCount) <= 1);

        Count = listItem.Count;
    }

    private IEnumerator AddPageItemByCoroutine(int nCount)
    {
        int index = 0;
        while (index < nCount)
        {
            AddPageItemOnce();
            if (index != nCount - 1)
            {
                yield return null;
            }
            ++index;
        }
        // Set only after the last staged page, so the resync in Update covers all of them.
        m_bItemCountChange = true;
    }

    private void AddPageItemByImmediate(int nCount)
    {
        for (int i = 0; i < nCount; ++i)
        {
            AddPageItemOnce();
        }
        m_bItemCountChange = true;
    }

    /// <summary>
    /// 删除PortraitItem
    /// </summary>
    /// <param name="nCount"></param>
    private void DestroyPageItem(int nCount)
    {
        if (nCount <= 0)
        {
            return;
        }

        int nItemCount = listItem.Count - 1;
        for (int i = 0; i < nCount; ++i)
        {
            // Removes pages from the end, child and list entry at the same index, and Count drops
            // by one with each removal.
            Transform trans = grid.GetChild(nItemCount - i);
            listItem.RemoveAt(nItemCount - i);
            NGUITools.DestroyImmediate(trans.gameObject);
            Count = listItem.Count;
        }

        m_bItemCountChange = true;
    }

    /// <summary>
    /// 删除所有的子节点
    /// </summary>
    public void DestroyChildren()
    {
        listItem.Clear();
        NGUITools.DestroyChildren(grid.gameObject.transform);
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

        if (nChildCount <= 1)
        {
            scorllBar.value = 0;
        }
        else
        {
            // Maps the page index evenly onto the bar: with 5 pages, index 1 gives 1 / 4 = 0.25.
            scorllBar.value = (float)nIndex / (nChildCount - 1);
        }

        scrollView.UpdatePosition();
    }

    /// <summary>
    /// Turns the dots bar's percent into an index by truncation. With 5 pages at 0.6, 0.6 × 4 = 2.4
    /// gives index 2. An empty list gives 0.
    /// </summary>
    public int GetCurrentShowItemIndex()
    {
        int nCount = listItem.Count;
        if (nCount <= 0)
        {
            return 0;
        }
        float fCurrentPercent = scrollView.dotsBar.GetCurrentPercent();
        float fIndex = fCurrentPercent * (nCount - 1);
        return (int)fIndex;
    }
}
