/*
 * Builds list, grid, table and page views from a prefab description and checks how they create,
 * count, refresh and scroll items. Each created item is a recording Item made by NewItem, so the
 * tests read names, refresh indexes and arguments back from items in creation order. Counts that
 * grow over several frames are followed with Engine.Step, Engine.Run and RunUntil. A later
 * SetCount call is checked to take over from an earlier one that is still growing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ListViewTests : UiTest
{
    /// <summary>
    /// Records what a view does to it: SetItemPanel names it parent/panel, each Init method then
    /// appends +, and Refresh keeps every index and the last arguments.
    /// </summary>
    public class Item : TUIListItem, TUIGridItem, TUIPageItem
    {
        public string Name;
        public List<int> Refreshed = new List<int>();
        public object[] Args;
        public void InitListItem() => Name += "+";
        public void InitGridItem() => Name += "+";
        public void InitPageItem() => Name += "+";
        public void Refresh(int index, params object[] objs)
        {
            Refreshed.Add(index);
            Args = objs;
        }
        public void SetItemPanel(string name, GameObject obj) => Name = obj.transform.parent.name + "/" + name;
    }

    readonly List<Item> items = new List<Item>();

    /// <summary>
    /// Bound as the create callback, so every item a view makes lands in items in creation order.
    /// </summary>
    Item NewItem()
    {
        items.Add(new Item());
        return items[items.Count - 1];
    }

    // A view prefab: the component with its fields, a scroll view V holding layout G, a scroll bar, a dots bar.
    T View<T>(string fields, string layout = "UIGrid','fields':{'cellWidth':100", string view = "UIScrollView") where T : Component
    {
        // Puts the Item and Dot prefabs in the ui bundle for the itemPrefab, pageTemplate and
        // dotTemplate asset references.
        Bundle("ui", ("Item.prefab", J("{'components':[{'type':'UISprite'}]}")), ("Dot.prefab", J("{'components':[{'type':'UIToggle'}]}")));
        // The layout argument is spliced into the type string, so it can close the type name and
        // open a fields object: cellWidth 100 for a grid, or columns 1 for a table. Any view other
        // than UIScrollView also gets a dotsBar pointing at Dots.
        return Make("{'components':[{'type':'" + typeof(T).Name + "','fields':{" + fields + "}}],'children':[{'name':'V','components':[{'type':'" + view
            + "','fields':{" + (view == "UIScrollView" ? "" : "'dotsBar':{'ref':'Dots'},") + "'horizontalScrollBar':{'ref':'Bar'}}},{'type':'UIPanel','fields':{'mClipRange':[0,0,100,100]}}],"
            + "'children':[{'name':'G','components':[{'type':'" + layout + "}}]}]},{'name':'Bar','components':[{'type':'UIScrollBar'}]},"
            + "{'name':'Dots','components':[{'type':'UIPageDotsBar','fields':{'dotTemplate':{'asset':'Dot'},'dotsGrid':{'ref':'Dots/D'}}}],'children':[{'name':'D','components':[{'type':'UIGrid'}]}]}]}", "View").GetComponent<T>();
    }

    [Fact]
    public void ListViewCreatesCountsRefreshesAndNavigates()
    {
        var lv = View<TUIListView>("'scrollView':{'ref':'V'},'scorllBar':{'ref':'Bar'},'grid':{'ref':'V/G'},'itemPrefab':{'asset':'Item'},'Count':3");
        lv.BindCreateItemEvent(NewItem);
        Assert.Equal(new[] { "G/Item(Clone)0+", "G/Item(Clone)1+", "G/Item(Clone)2+" }, items.Select(i => i.Name));
        // With three items, navigating to index 1 puts the scroll bar at 1 / (3 - 1) = 0.5.
        lv.NavigateTo(1);
        Assert.Equal(0.5f, lv.scorllBar.value);
        // Adding two children gives five items and five grid children at once and resets the
        // scroll bar to 0.
        lv.AddChild(2);
        Assert.Equal(new[] { 5, 5 }, new[] { lv.GetCount(), lv.grid.transform.childCount });
        Assert.Equal(0f, lv.scorllBar.value);
        lv.SetCount(2);
        Assert.Equal(2, lv.grid.transform.childCount);
        Assert.Same(items[1], lv.GetItemByIndex(1));
        Assert.Null(lv.GetItemByIndex(2));
        lv.RefreshAll("x");
        // After SetCount(2) only indexes 0 and 1 exist; RefreshAll passes each item its index and
        // the arguments.
        Assert.Equal(new object[] { 1, "x" }, new[] { items[1].Refreshed.Single(), items[1].Args[0] });
        var bound = new List<int>();
        lv.BindRefreshItemEvent(bound.Add);
        lv.RefreshAll();
        Assert.Equal(new[] { 0, 1 }, bound);
    }

    [Fact]
    public void GridViewSetCountAddsAnItemAFrameAndANewCountStopsIt()
    {
        var gv = View<TUIGridView>("'uiPanel':{'ref':'V'},'m_scrollView':{'ref':'V'},'m_scorllBar':{'ref':'Bar'},'grid':{'ref':'V/G'},'itemPrefab':{'asset':'Item'},'Count':1");
        gv.BindCreateItemEvent(NewItem);
        // From one item the count reaches 2 at once, then grows by one per frame, to 3 after the
        // next step.
        gv.SetCount(4);
        Assert.Equal(2, gv.Count);
        Engine.Step();
        Assert.Equal(3, gv.Count);
        gv.gameObject.SetActive(false);
        Engine.Step();
        gv.gameObject.SetActive(true);
        // After a frame with the view inactive, a fresh SetCount(4) brings the count to 4, and the
        // fourth item's name carries 4.
        gv.SetCount(4);
        RunUntil(() => gv.Count == 4);
        Assert.Equal("G/Item(Clone)4+", items[3].Name);
        gv.SetCount(8);
        // The later SetCount(3) replaces the growth toward 8, so after 0.1 s there are three items
        // and three grid children.
        gv.SetCount(3);
        Engine.Run(0.1f);
        Assert.Equal(new[] { 3, 3 }, new[] { gv.Count, gv.grid.transform.childCount });
        Assert.Null(gv.GetItemByIndex(3));
        gv.SetButtom();
        Assert.Equal(1f, gv.GetScrollValue());
        gv.WaitTimeRefreshAll("w");
        Assert.Equal("w", items[0].Args.Single());
        // RefreshAll still reaches the items while the view is inactive.
        gv.gameObject.SetActive(false);
        gv.RefreshAll("g");
        Assert.Equal("g", items[2].Args.Single());
    }

    [Fact]
    public void GridViewStagedSetCountAddsOneItemPerWaitAndSpringsEachBatch()
    {
        var gv = View<TUIGridView>("'uiPanel':{'ref':'V'},'grid':{'ref':'V/G'},'itemPrefab':{'asset':'Item'}");
        gv.BindCreateItemEvent(NewItem);
        // counts records each new value once, so the growth shows as 1, 2, 3, and the panel's
        // SpringPanel target ends at y 100.
        gv.SetCount(3, 2, 100, 0.05f);
        var counts = new List<int> { gv.Count };
        RunUntil(() =>
        {
            if (counts[counts.Count - 1] != gv.Count) counts.Add(gv.Count);
            return gv.Count == 3;
        });
        Assert.Equal(new[] { 1, 2, 3 }, counts);
        Assert.Equal(new Vector3(0, 100, 0), gv.uiPanel.GetComponent<SpringPanel>().target);
    }

    [Fact]
    public void TableViewCreatesCountsAndRefreshes()
    {
        var tv = View<TUITableView>("'table':{'ref':'V/G'},'itemPrefab':{'asset':'Item'},'Count':2", "UITable','fields':{'columns':1");
        tv.BindCreateItemEvent(NewItem);
        Assert.Equal("G/Item(Clone)2+", items[1].Name);
        // The table adds one item at once, 3 of the requested 4, and the rest over later frames.
        tv.SetCount(4);
        Assert.Equal(3, tv.Count);
        tv.gameObject.SetActive(false);
        Engine.Step();
        tv.gameObject.SetActive(true);
        tv.SetCount(4);
        RunUntil(() => tv.Count == 4);
        tv.SetCount(1);
        Assert.Equal(new[] { 1, 1 }, new[] { tv.Count, tv.table.transform.childCount });
        Assert.Null(tv.GetItemByIndex(1));
        tv.gameObject.SetActive(false);
        tv.RefreshAll("t");
        Assert.Equal(new object[] { 0, "t" }, new[] { items[0].Refreshed.Single(), items[0].Args.Single() });
    }

    [Fact]
    public void PageViewShowsPagesNextToTheDotAndFollowsNavigation()
    {
        // A page view over a UIPageScrollView with three pages; its dots bar keeps its dots under
        // Dots/D.
        var pv = View<TUIPageGridView>("'scrollView':{'ref':'V'},'scorllBar':{'ref':'Bar'},'grid':{'ref':'V/G'},'pageTemplate':{'asset':'Item'},'Count':3", view: "UIPageScrollView");
        pv.BindCreateItemEvent(NewItem);
        Engine.Step();
        UIPageDotsBar dots = pv.scrollView.dotsBar;
        Assert.Equal(3, dots.GetDotsCount());
        bool[] Shown() => pv.grid.GetChildList().Select(t => t.gameObject.activeSelf).ToArray();
        // On page 0, only that page and the one next to it are active.
        Assert.Equal(new[] { true, true, false }, Shown());
        Engine.Step();
        pv.NavigateTo(2);
        Assert.Equal(1f, dots.GetCurrentPercent());
        // Child 0 of the dots bar is the D grid; its third dot's toggle is on for page 2, where
        // the dots percent is 1.
        Assert.True(dots.transform.GetChild(0).GetChild(2).GetComponent<UIToggle>().value);
        Engine.Step();
        // After a frame the active pages move to 1 and 2, and page 2 was refreshed with index 2.
        Assert.Equal(new[] { false, true, true }, Shown());
        Assert.Equal(2, items[2].Refreshed.Last());
        pv.SetCount(2);
        Engine.Step();
        Assert.Equal(new[] { 2, 2 }, new[] { pv.GetCount(), dots.GetDotsCount() });
        Assert.Null(pv.GetItemByIndex(2));
        pv.SetCount(6);
        // The later SetCount(1) wins over the growth toward 6: one page, one grid child and one
        // dot remain.
        pv.SetCount(1);
        Engine.Run(0.1f);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { pv.GetCount(), pv.grid.transform.childCount, dots.GetDotsCount() });
        pv.SetCount(0);
        pv.RefreshAll();
        Engine.Step();
        // Zero pages, a RefreshAll and a frame must log nothing.
        Assert.Empty(Log);
    }
}
