/*
 * UiTest gives the UI test classes quick helpers for bare components, atlas-backed sprites and
 * prefabs built from single-quoted JSON. DialogTests uses them to check ITwUIRoot, which opens
 * dialogs from the "ui" bundle under a root for each layer, each layer starting at its own depth.
 * The tests also cover closing dialogs with callbacks, including waiting for a close animation's
 * event. Further cases fill message boxes from config text, hide and show layers, add an
 * alpha-mask collider background and create labels, buttons and sprites from prefabs. The last
 * ones play sprite-frame animations and map world points into UI space. Dialog prefabs come from
 * Dlg, and the constructor loads the config ids the message box and mask use.
 */
using System.Collections.Generic;
using System.Linq;
using TwUI;
using UnityEngine;
using Xunit;

/// <summary>Helpers shared by the UI test classes.</summary>
public abstract class UiTest : GameTest
{
    protected static string J(string s) => s.Replace('\'', '"');

    protected static T Add<T>() where T : Component => new GameObject("C").AddComponent<T>();

    /// <summary>A UISprite whose atlas holds the named sprites (width 10, 14, ...).</summary>
    protected static UISprite Sprite(params string[] names)
    {
        UISprite s = Add<UISprite>();
        s.atlas = Add<UIAtlas>();
        s.atlas.spriteList.AddRange(names.Select((n, i) => new UISpriteData { name = n, width = 10 + 4 * i }));
        return s;
    }

    /// <summary>Writes ui/name.prefab (JSON with ' for ") and returns a copy of it in the scene.</summary>
    protected GameObject Make(string json, string name = "P")
    {
        Bundle("ui", (name + ".prefab", J(json)));
        // The prefab is stored in the bundle first and then instantiated, so each test works on a
        // scene copy rather than on the loaded asset.
        return (GameObject)Object.Instantiate(RalriVik.ITwLoader.LoadAsset("ui", name));
    }
}

public class DialogTests : UiTest
{
    public DialogTests()
    {
        // 10009 and 10010 supply the message box button texts, and 5000 supplies the mask sprite
        // name used by ALPHA_MASK.
        WriteConfig("conf.conf", "5000=mask", "10009=OK", "10010=Cancel");
        RalriVik.TwKVconfig.Init(null, false);
    }

    // A dialog prefab; anim sets both the open and the close animation type.
    void Dlg(string name, string layer = "Normal", string mask = "NONE", string anim = "NONE") =>
        Bundle("ui", (name + ".prefab", J("{'components':[{'type':'UIPanel'},{'type':'TUIDialog','fields':{'dialogData':{'layerType':'" + layer
            + "','colliderMode':'" + mask + "'},'OpenType':'" + anim + "','CloseType':'" + anim + "'}}]}")));

    [Fact]
    public void DialogsStackInTheirLayerAndCloseWithCallbacks()
    {
        Dlg("A");
        Dlg("B");
        var seen = new List<string>();
        // The first callback gets the name on open. The second looks the dialog up by name and
        // reads its panel depth, which is already 100.
        TUIDialog a = ITwUIRoot.OpenDlg("A", n => seen.Add("open " + n), n => seen.Add("depth " + ITwUIRoot.FindDlg(n).panel.depth));
        TUIDialog b = ITwUIRoot.OpenDlg("B");
        Assert.Equal("UINormalWindowRoot", a.transform.parent.name);
        // The first Normal dialog gets depth 100, and the next one in the same layer gets 101.
        Assert.Equal(new[] { 100, 100, 101, 101 }, new[] { a.minDepth, a.panel.depth, b.minDepth, b.panel.depth });
        // The callback runs once the dialog has left the lookup. The seen list shows it also runs
        // for B when ClearDlg closes B.
        ITwUIRoot.CloseDlg("A", n => seen.Add("closed " + n + " " + (ITwUIRoot.FindDlg(n) == null)));
        ITwUIRoot.ClearDlg();
        Engine.Step();
        // After a frame the destroyed dialogs compare equal to null under Unity's object equality.
        Assert.True(a == null && b == null && ITwUIRoot.FindDlg("B") == null);
        Assert.Equal(new[] { "open A", "depth 100", "closed A True", "closed B True" }, seen);
    }

    [Fact]
    public void OpeningAShownOrUnknownDialogGivesNull()
    {
        Dlg("A");
        TUIDialog a = ITwUIRoot.OpenDlg("A");
        // Opening a dialog that is already shown, or a name with no prefab, returns null. No
        // second copy is added under the layer root.
        Assert.Null(ITwUIRoot.OpenDlg("A") ?? ITwUIRoot.OpenDlg("Nope"));
        Assert.Same(a, ITwUIRoot.FindDlg("A"));
        Assert.Equal(1, a.transform.parent.childCount);
    }

    [Theory]
    [InlineData("Normal", "UINormalWindowRoot", 100)]
    [InlineData("PopUp", "UIPopupWindowRoot", 350)]
    [InlineData("Fixed", "UIFixedWindowRoot", 2)]
    [InlineData("Special", "UISpecialWindowRoot", 500)]
    [InlineData("BloodText", "UIBloodTextWindowRoot", 50)]
    public void EachLayerHasItsRootAndFirstDepth(string layer, string root, int depth)
    {
        Dlg("D", layer);
        TUIDialog d = ITwUIRoot.OpenDlg("D");
        Assert.Equal(root, d.transform.parent.name);
        Assert.Equal(new[] { depth, depth }, new[] { d.minDepth, d.panel.depth });
    }

    [Fact]
    public void CloseAnimationRemovesDialogOnlyWhenItsEventArrives()
    {
        Dlg("A", anim: "BigToSmall");
        Bundle("animation", ("Widget_OpenAni.anim", J("{'length':0.1}")),
            ("Widget_CloseAni.anim", J("{'length':0.6,'events':[{'time':0.4,'functionName':'CloseAniComplete'}]}")));
        TUIDialog a = ITwUIRoot.OpenDlg("A");
        Assert.True(a.GetComponent<Animation>().IsPlaying("Open"));
        string closed = null;
        ITwUIRoot.CloseDlg("A", n => closed = n);
        Engine.Run(0.15f);
        Assert.Same(a, ITwUIRoot.FindDlg("A"));
        Assert.Null(ITwUIRoot.OpenDlg("A"));
        Assert.Null(closed);
        RunUntil(() => closed == "A");
        Assert.Null(ITwUIRoot.FindDlg("A"));
    }

    [Fact]
    public void MessageBoxShowsItsTextsAndConfiguredButtons()
    {
        string Kid(string n) => "{'name':'" + n + "','components':[{'type':'UILabel'},{'type':'UIButton'},{'type':'TUILabel','fields':{'label':{'ref':'" + n
            + "'}}},{'type':'TUIButton','fields':{'label':{'ref':'" + n + "'},'button':{'ref':'" + n + "'}}}]}";
        Bundle("ui", ("Box.prefab", J("{'components':[{'type':'UIPanel'},{'type':'TUIMessageBox','fields':{'lblTileMsg':{'ref':'T'},'lblMsg':{'ref':'M'},'BtnCallBack1':{'ref':'B1'},"
            + "'BtnCallBack2':{'ref':'B2'}}}],'children':[" + string.Join(",", Kid("T"), Kid("M"), Kid("B1"), Kid("B2")) + "]}")));
        // Title and body go to T and M. B1 and B2 take their texts from config ids 10010 and
        // 10009, and the box opens in the Normal layer at depth 100.
        TUIDialog box = ITwUIRoot.ShowMessageBox("Box", null, null, "Title", "Body");
        string Text(string n) => box.transform.FindChild(n).GetComponent<UILabel>().text;
        Assert.Equal(new[] { "Title", "Body", "Cancel", "OK" }, new[] { Text("T"), Text("M"), Text("B1"), Text("B2") });
        Assert.Equal(100, ITwUIRoot.FindDlg("Box").minDepth);
    }

    [Fact]
    public void HideAndShowSwitchAllButTheSpecialLayers()
    {
        Dlg("N");
        Dlg("S", "Special");
        TUIDialog n = ITwUIRoot.OpenDlg("N"), s = ITwUIRoot.OpenDlg("S");
        // Hiding deactivates the Normal dialog but leaves the Special one active.
        ITwUIRoot.HideUIDlg();
        Assert.Equal(new[] { false, true }, new[] { n.gameObject.activeInHierarchy, s.gameObject.activeInHierarchy });
        ITwUIRoot.ShowUIDlg();
        Assert.True(n.gameObject.activeInHierarchy);
    }

    [Theory]
    [InlineData("ALPHA_MASK", "mask")]
    [InlineData("NONE", null)]
    public void AlphaMaskPutsAColliderBackgroundUnderTheDialog(string mode, string sprite)
    {
        // ALPHA_MASK adds a ColliderBg child showing the sprite from id 5000, with a collider
        // twice the screen width. NONE adds no such child.
        Dlg("D", mask: mode);
        Transform bg = ITwUIRoot.OpenDlg("D").transform.FindChild("ColliderBg");
        Assert.Equal(sprite, bg?.GetComponent<UISprite>().spriteName);
        Assert.Equal(sprite == null ? 0 : Screen.width * 2, bg?.GetComponent<BoxCollider>().size.x ?? 0);
    }

    [Fact]
    public void CreatesLabelButtonAndSpriteFromUiPrefabs()
    {
        Bundle("ui", ("Lbl.prefab", J("{'components':[{'type':'UILabel'},{'type':'TUILabel','fields':{'label':{'ref':''}}}]}")),
            ("Wrap.prefab", J("{'children':[{'name':'In','components':[{'type':'UILabel'},{'type':'TUILabel','fields':{'label':{'ref':'In'}}}]}]}")),
            ("Btn.prefab", J("{'components':[{'type':'UIButton'},{'type':'TUIButton','fields':{'button':{'ref':''}}}]}")),
            ("Spr.prefab", J("{'components':[{'type':'UISprite'},{'type':'TUISprite'}]}")));
        GameObject p = new GameObject("P");
        Assert.NotNull(ITwUIRoot.CreateLabel(p, "Lbl").label);
        // With true, the label is taken from the instance's children, so the child named "In"
        // comes back.
        Assert.Equal("In", ITwUIRoot.CreateLabel(p, "Wrap", true).name);
        Assert.Same(p.transform, ITwUIRoot.CreateButton(p, "Btn").transform.parent);
        Assert.NotNull(ITwUIRoot.CreateSprite(p, "Spr").sprite);
        Assert.Equal(4, p.transform.childCount);
    }

    [Fact]
    public void UnknownPrefabGivesNull()
    {
        Bundle("ui");
        GameObject p = new GameObject("P");
        // Each unknown prefab name returns null, and nothing is parented under p.
        Assert.True(ITwUIRoot.CreateLabel(p, "Nope") == null && ITwUIRoot.CreateButton(p, "Nope") == null && ITwUIRoot.CreateSprite(p, "Nope") == null);
        Assert.Equal(0, p.transform.childCount);
    }

    [Fact]
    public void SpriteAnimPlaysThePrefixedAtlasFramesOnceOrLoopingUntilRemoved()
    {
        // The atlas lists frames out of order plus idle1. The animation keeps only names starting
        // with "run" and plays them as run1, run2, run3 at 25 frames per second.
        UIAtlas atlas = Sprite("run2", "idle1", "run1", "run3").atlas;
        GameObject once = new GameObject("Once"), looping = new GameObject("Loop");
        ITwUIRoot.AddSpriteAnim(once, atlas, "run", 25, false);
        ITwUIRoot.AddSpriteAnim(looping, atlas, "run", 25, true);
        UISprite s = once.GetComponent<UISprite>(), l = looping.GetComponent<UISprite>();
        var shown = new List<string> { s.spriteName };
        var shownLoop = new List<string> { l.spriteName };
        RunUntil(() =>
        {
            if (shown[shown.Count - 1] != s.spriteName) shown.Add(s.spriteName);
            if (shownLoop[shownLoop.Count - 1] != l.spriteName) shownLoop.Add(l.spriteName);
            // The looping copy wraps back to run1, while the one-shot copy stops on run3.
            return shownLoop.Count == 5;
        });
        Assert.Equal(new[] { "run1", "run2", "run3", "run1", "run2" }, shownLoop);
        Assert.Equal(new[] { "run1", "run2", "run3" }, shown);
        // After removal the looping sprite stays on whatever frame it last showed.
        ITwUIRoot.RemoveSpriteAnim(looping);
        Engine.Step();
        string last = l.spriteName;
        Engine.Run(0.1f);
        Assert.Equal(last, l.spriteName);
        Assert.Equal("run3", s.spriteName);
    }

    [Fact]
    public void WorldToUIMapsThroughTheMainCameraIntoTheUICamera()
    {
        new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject ui = new GameObject("UI");
        ui.transform.position = new Vector3(10, 0, 0);
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        // The main camera stays at the origin and the UI camera sits at (10, 0, 0). World point
        // (1, 2, 5) comes out as (11, 2, 0): x and y shifted by the UI camera's position, z at 0.
        Assert.True(Vector3.Distance(new Vector3(11, 2, 0), ITwUIRoot.WorldToUI(new Vector3(1, 2, 5))) < 0.001f);
    }
}
