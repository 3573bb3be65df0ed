/*
 * Page indicator made of dots cloned from a template into a grid. All dots share toggle group 100,
 * so switching one on switches the others off. MatchToPageView grows or shrinks the dots to a page
 * count, and UpdateDotsBar, fed a scroll position from 0 to 1, selects the nearest dot.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPageDotsBar : MonoBehaviour
{
    private const int kToggleGroup = 100;

    [SerializeField]
    private GameObject dotTemplate;

    [SerializeField]
    private UIGrid dotsGrid;

    private List<UIToggle> dots = new List<UIToggle>();

    private float m_fPercent = 0.0f;

    public void CreateDot(int index)
    {
        GameObject go = NGUITools.AddChild(dotsGrid.gameObject, dotTemplate);
        go.GetComponent<UIToggle>().group = kToggleGroup;
        go.SetActive(true);
        go.name += index;

        dots.Add(go.GetComponent<UIToggle>());
    }

    public void DestoryDot(int nIndex)
    {
        // Relies on the dots list and the grid's children sharing the same order, so a list index
        // and a child index name the same dot.
        dots.RemoveAt(nIndex);
        Transform go= dotsGrid.GetChild(nIndex);
        NGUITools.Destroy(go);
    }

    public void UpdateDotsBar(float percent)
    {
        int count = dots.Count;
        if (count <= 0)
            return;

        // With 5 dots, 0.6 gives RoundToInt(2.4) = 2, the third dot; percent must stay within 0 to
        // 1 or the index falls outside the list.
        int index = Mathf.RoundToInt(percent * (count - 1));
        dots[index].Set(true);
        m_fPercent = percent;
    }

    public void Reposition()
    {
        dotsGrid.repositionNow = true;
    }

    public void Clear()
    {
        dots.Clear();
        NGUITools.DestroyChildren(dotsGrid.gameObject.transform);
    }

    /// <summary>
    /// 得到水珠的数量
    /// </summary>
    /// <returns></returns>
    public int GetDotsCount()
    {
        return dots.Count;
    }
    /// <summary>
    /// 得到当前百分比
    /// </summary>
    /// <returns></returns>
    public float GetCurrentPercent()
    {
        return m_fPercent;
    }


    /// <summary>
    /// 与PageView匹配，根据PageView内容调整水珠数量
    /// </summary>
    public void MatchToPageView(int nPageItemCount)
    {
        if (nPageItemCount < 0)
            return;

        int nDotCount = dots.Count;

        // 相等的话简单地刷下位置
        if (nDotCount == nPageItemCount)
        {
            Reposition();
            return;
        }

        if (nPageItemCount > nDotCount)      //差异时，循环间隔和滚动范围不会变化,需要增加水珠
        {
            int deltaCount = nPageItemCount - nDotCount;
            int nCreateIndex = nDotCount;
            for (int ii = 0; ii < deltaCount; ++ii)
            {
                CreateDot(nCreateIndex + ii);
            }
        }
        else                                    //nDotCount > nPageItemCount 需要移除水珠
        {
            int deltaCount = nDotCount - nPageItemCount;
            // Removing from the last index down keeps the lower indices valid; going from 5 dots
            // to 3 destroys index 4, then index 3.
            int nDestoryIndex = nDotCount - 1;
            for (int ii = 0; ii < deltaCount; ++ii)
            {
                DestoryDot(nDestoryIndex - ii);
            }
        }
        Reposition();
    }
}
