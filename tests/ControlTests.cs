/*
 * Checks the T-prefixed wrappers around NGUI widgets (label, sprite, number, progress bar, slider,
 * scroll bar, input, popup, checkbox, button, drop item, clip item, panel and transform anchor).
 * Widgets are built either bare with Add or from JSON prefabs through Make. In those prefabs an
 * empty ref points at the root object and a name points at the child with that name. Clicks and
 * drags are sent through UICamera.Notify, and Engine.Step runs a frame where a component needs one
 * to apply its settings.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ControlTests : UiTest
{
    [Fact]
    public void LabelTextIdShowsTheConfiguredText()
    {
        WriteConfig("conf.conf", "7=Hello", "8=Bye");
        // Passing no callback is fine here; the label below reads text id 7 right away, so the
        // config is already loaded when Init returns.
        RalriVik.TwKVconfig.Init(null, false);
        TUILabel l = Make("{'components':[{'type':'UILabel'},{'type':'TUILabel','fields':{'label':{'ref':''},'_textId':7}}]}").GetComponent<TUILabel>();
        Assert.Equal("Hello", l.text);
        // Setting textId to 0 keeps the current text, while 8 replaces it with "Bye".
        l.textId = 0;
        Assert.Equal("Hello", l.text);
        l.textId = 8;
        Assert.Equal("Bye", l.text);
    }

    [Fact]
    public void SpriteScalesFromItsFirstSizeAndIgnoresANegativeScale()
    {
        UISprite s = Add<UISprite>();
        s.height = 40;
        TUISprite t = s.gameObject.AddComponent<TUISprite>();
        t.SetScale(1.5f);
        // Scaling works from the size recorded at the first SetScale, not the current one. The
        // result, 200 by 80, is that size (100 by 40) times 2 rather than times 1.5 times 2, and
        // the negative scale changes nothing.
        t.SetScale(2f);
        t.SetScale(-1f);
        Assert.Equal(new[] { 200, 80 }, new[] { s.width, s.height });
        // An empty sprite name hides the sprite by disabling it; a non-empty name enables it
        // again.
        t.spriteName = "";
        Assert.False(s.enabled);
        t.spriteName = "a";
        Assert.True(s.enabled);
    }

    [Fact]
    public void NumberPutsOneAtlasSpriteADigitCentred()
    {
        UISprite s = Sprite("n1", "n2");
        TUINumber n = s.gameObject.AddComponent<TUINumber>();
        n.nName = "n";
        // A frame runs before value is set so the component has started and knows its atlas
        // prefix.
        Engine.Step();
        // "12" uses sprites n1 (width 10) and n2 (width 14), 24 wide in all. The row is centred,
        // so the first digit sits at -12 and the second at -12 + 10 = -2. For "2" alone, n2 is 14
        // wide and sits at -7, and the unused second child is deactivated.
        n.value = "12";
        Transform t = n.transform;
        Assert.Equal(new[] { "n1", "n2" }, new[] { t.GetChild(0).GetComponent<UISprite>().spriteName, t.GetChild(1).GetComponent<UISprite>().spriteName });
        Assert.Equal(new[] { -12f, -2f }, new[] { t.GetChild(0).localPosition.x, t.GetChild(1).localPosition.x });
        n.value = "2";
        Assert.Equal(-7f, t.GetChild(0).localPosition.x);
        Assert.False(t.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void ProgressBarJumpsUpEasesDownAndSwitchesStyles()
    {
        string Spr(string n, string c) => "{'name':'" + n + "','components':[{'type':'UISprite','fields':{'mSpriteName':'" + n + "','mColor':" + c + "}}]}";
        TUIProgressBar bar = Make("{'components':[{'type':'UISlider','fields':{'mFG':{'ref':'F'},'mValue':0}},{'type':'TUIProgressBar','fields':{'progressBar':{'ref':''},"
            + "'mChangeAnim':true,'mAnimSpeed':4,'progressBarStyles':[{'ref':'hp'},{'ref':'mp'}]}}],'children':[" + Spr("F", "[1,1,1]") + "," + Spr("hp", "[1,0,0]") + "," + Spr("mp", "[0,0,1]") + "]}").GetComponent<TUIProgressBar>();
        int changes = 0;
        bar.BindChangeEvent(() => changes++);
        // Raising the value applies at once, while lowering it keeps 0.8 and then eases down to
        // 0.3 over later frames at mAnimSpeed. The change event fires during this.
        bar.value = 0.8f;
        Assert.Equal(0.8f, bar.progressBar.value);
        bar.value = 0.3f;
        Assert.Equal(0.8f, bar.progressBar.value);
        RunUntil(() => bar.progressBar.value == 0.3f);
        Assert.True(changes >= 2);
        bar.styleValue = 1;
        // After styleValue 1 then 2, the foreground shows the second style, mp, taking both its
        // sprite name and its blue colour.
        bar.styleValue = 2;
        UISprite fg = (UISprite)bar.progressBar.foregroundWidget;
        Assert.Equal(("mp", Color.blue), (fg.spriteName, fg.color));
    }

    [Fact]
    public void WrappersRunTheirChangeCallbacks()
    {
        var calls = new List<string>();
        TUISlider sl = Add<TUISlider>();
        sl.slider = Add<UISlider>();
        sl.BindChangeEvent(() => calls.Add("slider " + sl.value));
        sl.value = 0.25f;
        TUIScrollBar sb = Add<TUIScrollBar>();
        sb.scrollBar = Add<UIScrollBar>();
        sb.BindChangeEvent(() => calls.Add("bar " + sb.value));
        sb.value = 0.5f;
        TUIInput inp = Add<TUIInput>();
        inp.input = Add<UIInput>();
        inp.BindChangeEvent(() => calls.Add("input " + inp.value));
        inp.value = "hi";
        TUIPopupList pl = Add<UIPopupList>().gameObject.AddComponent<TUIPopupList>();
        pl.BindChangeEvent(() => calls.Add("popup " + pl.value));
        pl.value = "b";
        TUICheckBox cb = Add<TUICheckBox>();
        cb.toggle = cb.gameObject.AddComponent<UIToggle>();
        cb.BindClickEvent(g => calls.Add("click " + cb.value));
        // The click toggles the checkbox before the click callback runs, so the callback reads
        // True.
        UICamera.Notify(cb.gameObject, "OnClick", null);
        // Each callback sees the value that was just set, in the order the widgets were changed.
        Assert.Equal(new[] { "slider 0.25", "bar 0.5", "input hi", "popup b", "click True" }, calls);
    }

    [Fact]
    public void ButtonSwapsSpritesAndEffectDisablesUntilCleared()
    {
        TUIButton b = Make("{'components':[{'type':'UISprite','fields':{'mSpriteName':'n'}},{'type':'BoxCollider'},{'type':'UIButton','fields':{'pressedSprite':'p'}},"
            + "{'type':'TUIButton','fields':{'button':{'ref':''}}}]}").GetComponent<TUIButton>();
        UISprite s = b.GetComponent<UISprite>();
        // Pressed shows the UIButton's pressed sprite "p", and Normal brings back the "n" the
        // sprite started with.
        b.SetBtnSprState(UIButtonColor.State.Pressed);
        Assert.Equal("p", s.spriteName);
        b.SetBtnSprState(UIButtonColor.State.Normal);
        Assert.Equal("n", s.spriteName);
        // SetEffect(true) disables both the button and its collider, and ClearEffect enables the
        // button again.
        b.SetEffect(true);
        Assert.False(b.isEnabled || b.GetComponent<BoxCollider>().enabled);
        b.ClearEffect();
        Assert.True(b.isEnabled);
    }

    [Fact]
    public void DropItemReportsItsIdAndTheSurfaceItsCloneIsDroppedOn()
    {
        var seen = new List<object>();
        TUIDropItem.m_actionID = id => seen.Add(id);
        TUIDropItem.m_Action = s => seen.Add(s);
        TUIDropItem.Parent = new GameObject("Drag").transform;
        TUIDropItem item = Add<TUIDropItem>();
        item.ID = 7;
        item.cloneOnDrag = true;
        GameObject surface = new GameObject("Cell");
        // The same press and drag is run twice: once ending over a surface, once over nothing.
        // Each time a clone is dragged under Parent.
        foreach (GameObject hovered in new[] { surface, null })
        {
            UICamera.Notify(item.gameObject, "OnPress", true);
            UICamera.Notify(item.gameObject, "OnDragStart", null);
            UICamera.hoveredObject = hovered;
            UICamera.Notify(TUIDropItem.Parent.GetChild(0).gameObject, "OnDragEnd", null);
            Engine.Step();
        }
        // The drag over the surface reports the id and then the surface; the drag over nothing
        // reports only the id. Stepping a frame after each drag end removes the clone, which
        // leaves Parent empty.
        Assert.Equal(new object[] { 7, surface, 7 }, seen);
        Assert.Equal(0, TUIDropItem.Parent.childCount);
    }

    [Fact]
    public void ClipItemLiftsItsPanelClippingWhileDragged()
    {
        UIPanel outer = Add<UIPanel>();
        outer.clipping = UIDrawCall.Clipping.SoftClip;
        outer.depth = 3;
        GameObject grid = NGUITools.AddChild(outer.gameObject);
        GameObject item = NGUITools.AddChild(grid);
        item.AddComponent<DragDropItemClip>();
        Engine.Step();
        // After one frame the grid between the outer panel and the item has its own UIPanel, given
        // the outer depth of 3.
        Assert.Equal(3, grid.GetComponent<UIPanel>().depth);
        UICamera.Notify(item, "OnPress", true);
        UICamera.Notify(item, "OnDragStart", null);
        // Starting a drag turns off the outer panel's clipping, and ending it restores SoftClip.
        Assert.Equal(UIDrawCall.Clipping.None, outer.clipping);
        UICamera.Notify(item, "OnDragEnd", null);
        Assert.Equal(UIDrawCall.Clipping.SoftClip, outer.clipping);
    }

    [Fact]
    public void PanelSortOrderAndTransformAnchorApply()
    {
        TUIPanel p = Add<UIPanel>().gameObject.AddComponent<TUIPanel>();
        // The sort order reaches the UIPanel only after a frame has run.
        p.nSortOrder = 4;
        Engine.Step();
        Assert.Equal(4, p.GetComponent<UIPanel>().sortingOrder);
        TUITransform t = Add<TUITransform>();
        // CreateObj returns null while pos is unset.
        Assert.Null(t.CreateObj("Role"));
        t.pos = new GameObject("Pos").transform;
        GameObject fx = NGUITools.AddChild(new GameObject("Role") { layer = 0 });
        fx.transform.parent.position = Vector3.one;
        // SetRoleUIPos moves the role under pos at local zero and puts its child on the UI layer,
        // up from layer 0.
        t.SetRoleUIPos(fx.transform.parent.gameObject);
        Assert.Equal((t.pos, Vector3.zero, LayerMask.NameToLayer("UI")), (fx.transform.parent.parent, fx.transform.parent.localPosition, fx.layer));
    }
}
