/*
 * Exercises the UI overlay components under the simulated engine: damage labels and digit sprites,
 * pooled notices, sprite frame animation, tweened effects and a counting label. The constructor
 * empties the static notice pool and creates a main camera before every test, because the pool
 * would otherwise carry objects over between tests. Each test builds its objects with the UiTest
 * helpers Add and Sprite. It drives frames with Engine.Step, Engine.Run or RunUntil, then checks
 * label text, sprites, positions and pool contents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OverlayTests : UiTest
{
    public OverlayTests()
    {
        // mPools is static, so notices pooled by an earlier test would be handed out again by
        // GetMoreInfo and upset the pool counts asserted below.
        MoreInfoShow.mPools.Clear();
        new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
    }

    [Fact]
    public void HurtLabelTakesTheRedFontAndLeavesAfterItsTime()
    {
        HurtItem h = Add<HurtItem>();
        h.txtHurt = Add<UILabel>();
        h.mRed = Add<UILabel>();
        h.mRed.bitmapFont = Add<UIFont>();
        h.mYellow = Add<UILabel>();
        // A destroyTime of 300 is long enough that one Engine.Step leaves the item alive, which
        // the Null check after the step relies on.
        h.destroyTime = 300;
        HurtItem gone = null;
        // The destroy handle is the only removal signal here; recording the item it receives lets
        // RunUntil wait for this exact item.
        h.m_DestroyHandle = x => gone = x;
        h.DamageValue("123", Vector3.one, Color.red);
        // With a red damage colour, the test expects txtHurt to take mRed's font and to be tinted
        // white rather than red.
        Assert.Equal(("123", h.mRed.bitmapFont, Color.white), (h.txtHurt.text, h.txtHurt.bitmapFont, h.txtHurt.color));
        // Both template labels are expected to be hidden once the value is shown.
        Assert.False(h.mRed.gameObject.activeSelf || h.mYellow.gameObject.activeSelf);
        Engine.Step();
        Assert.Null(gone);
        RunUntil(() => gone == h);
    }

    [Theory]
    [InlineData("yellow", "nom_5")]
    [InlineData("red", "baoji_5")]
    [InlineData("blue", "w_5")]
    public void HurtNumberSpritesFollowTheColour(string color, string sprite)
    {
        // The atlas holds one digit sprite per colour family; for example, Color.red with "5"
        // should give the child sprite baoji_5.
        UISprite s = Sprite("nom_5", "baoji_5", "w_5");
        HurtItem h = s.gameObject.AddComponent<HurtItem>();
        h.txtNumber = s.gameObject.AddComponent<TUINumber>();
        // Reflection turns the InlineData colour name into the static Color property, so "blue"
        // yields Color.blue.
        h.DamageValue("5", Vector3.zero, (Color)typeof(Color).GetProperty(color).GetValue(null));
        // The digit is drawn as a child sprite, so it is read from the item's first child.
        Assert.Equal(sprite, h.transform.GetChild(0).GetComponent<UISprite>().spriteName);
    }

    /// <summary>
    /// Assigns m_InfoLabel while the object is inactive and activates it last, so the component is
    /// enabled only with its label already set.
    /// </summary>
    static MoreInfoShow Notice()
    {
        GameObject go = new GameObject("N");
        go.SetActive(false);
        MoreInfoShow m = go.AddComponent<MoreInfoShow>();
        m.m_InfoLabel = NGUITools.AddChild(go).AddComponent<UILabel>();
        m.m_InfoLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        go.SetActive(true);
        return m;
    }

    [Fact]
    public void NoticesShowInTurnStackUpAndReturnToThePool()
    {
        MoreInfoShow a = Notice(), b = Notice();
        UILabel la = a.m_InfoLabel;
        // Text, colour and font size are applied at once, but the label stays hidden until a later
        // frame.
        a.ShowMoreInfo(0, "first", Color.red, 0.6f, 20);
        Assert.Equal(("first", Color.red, 20), (la.text, la.color, la.fontSize));
        Assert.False(la.gameObject.activeSelf);
        RunUntil(() => la.gameObject.activeSelf);
        b.ShowMoreInfo(0, "second", Color.red, 0.6f, 20);
        // A second notice pushes the earlier one up: the first label should reach y = 20 while the
        // new label sits at 0.
        RunUntil(() => la.transform.localPosition.y == 20);
        Assert.Equal(0, b.m_InfoLabel.transform.localPosition.y);
        // When both finish, they return to the static pool deactivated, and GetMoreInfo hands back
        // the first pooled object, active again.
        RunUntil(() => MoreInfoShow.mPools.Count == 2);
        Assert.False(a.gameObject.activeSelf);
        Assert.Same(a.gameObject, MoreInfoShow.GetMoreInfo());
        Assert.True(a.gameObject.activeSelf);
    }

    [Fact]
    public void APooledNoticeFadesAgainWhenShownASecondTime()
    {
        MoreInfoShow a = Notice();
        UILabel la = a.m_InfoLabel;
        a.ShowMoreInfo(0, "one", Color.white, 0.5f, -1, 800, 0.2f);
        RunUntil(() => MoreInfoShow.mPools.Count == 1);
        // Reusing the pooled object must restart its fade: alpha is 1 right after it reappears.
        MoreInfoShow.GetMoreInfo().GetComponent<MoreInfoShow>().ShowMoreInfo(0, "two", Color.white, 0.5f, -1, 800, 0.2f);
        RunUntil(() => la.gameObject.activeSelf);
        Engine.Step();
        Assert.Equal(1f, la.alpha);
        // min holds the lowest alpha seen on any frame until the notice is pooled again, and it
        // must fall below 0.5.
        float min = 1;
        RunUntil(() =>
        {
            min = Math.Min(min, la.alpha);
            return MoreInfoShow.mPools.Count == 1;
        });
        Assert.True(min < 0.5f);
    }

    [Fact]
    public void ANoticeWithoutALabelDoesNothing()
    {
        // No m_InfoLabel is assigned, and the test expects that no MsgListFade exists afterwards.
        MoreInfoShow m = new GameObject("N").AddComponent<MoreInfoShow>();
        m.ShowMoreInfo(0, "x", Color.white);
        Engine.Step();
        Assert.Null(Object.FindObjectOfType<MsgListFade>());
    }

    [Theory]
    [InlineData(true, 0f, "a1 a2 a3 a2 a1 a2")]
    [InlineData(false, 100f, "a1 a2 a3 a1/0 a1 a2")]
    public void FrameAnimBouncesWhenRepeatingOrPausesBetweenPasses(bool repeat, float pause, string frames)
    {
        // The names are given out of order, yet every expected sequence starts a1 a2 a3, so frames
        // are expected in name order.
        UISprite s = Sprite("a3", "a1", "a2");
        NGUIFrameAnim f = s.gameObject.AddComponent<NGUIFrameAnim>();
        // With repeat on, the animation bounces back through a2 and a1. With a pause of 100
        // instead, the sprite turns transparent (a1/0) before starting over.
        f.m_Interval = 20;
        f.m_Repeat = repeat;
        f.m_LoopInterval = pause;
        Engine.Step();
        // A frame is its sprite name plus /0 when fully transparent, so a hidden frame counts as a
        // separate state.
        string Frame() => s.spriteName + (s.alpha == 0 ? "/0" : "");
        var shown = new List<string> { Frame() };
        RunUntil(() =>
        {
            // Only changes are recorded, so six entries mean six consecutive distinct states, not
            // six engine frames.
            if (shown[shown.Count - 1] != Frame()) shown.Add(Frame());
            return shown.Count == 6;
        });
        Assert.Equal(frames, string.Join(" ", shown));
    }

    [Theory]
    [InlineData("b1", "")]
    [InlineData("a1", "a1")]
    public void FrameAnimWithoutFramesOrWithOneRepeatedFrameThrowsNothing(string sprite, string shown)
    {
        // With b1, no sprite matches prefix a, and the name is expected to become empty. With a1,
        // the single frame keeps showing; neither case may log anything.
        UISprite s = Sprite(sprite);
        NGUIFrameAnim f = s.gameObject.AddComponent<NGUIFrameAnim>();
        f.m_SpriteName = "a";
        f.RebuildSpriteList();
        f.m_Interval = 10;
        f.m_Repeat = true;
        Engine.Run(0.2f);
        Assert.Empty(Log);
        Assert.Equal(shown, s.spriteName);
    }

    [Fact]
    public void AnimEffectScalesFadesAndMovesOnlyWhenMoveIsSet()
    {
        // The effect is the manager's first slot; scale, alpha and move all last 0.1.
        NGUIanimEffect e = Add<NGUIAnimManager>().m_NGUIanimEffect1;
        UISprite s = Add<UISprite>();
        e.G_Target = s.gameObject;
        e.b_isScale = e.b_isAlpha = true;
        e.Scale_To = new Vector3(2, 2, 2);
        e.Alpha_To = 0.5f;
        e.Scale_Duration = e.Alpha_Duration = e.Move_Duration = 0.1f;
        e.Move_From = Vector3.one;
        e.Move_To = new Vector3(3, 0, 0);
        e.AttackScaleUI_Alpha();
        e.b_Move_PingPong = true;
        // While b_isMove is still false, MovePos must add no TweenPosition, even with ping-pong
        // on.
        e.MovePos();
        Assert.Null(s.GetComponent<TweenPosition>());
        e.b_isMove = true;
        e.b_Move_PingPong = false;
        e.MovePos();
        // Once moving is enabled, the target jumps to Move_From immediately.
        Assert.Equal(Vector3.one, s.transform.localPosition);
        // Waits until all three tweens have stopped, then checks that each reached its To value.
        RunUntil(() => !e.m_TweenScale.enabled && !e.m_TweenAlpha.enabled && !e.m_TweenPosition.enabled);
        Assert.Equal((new Vector3(2, 2, 2), 0.5f, new Vector3(3, 0, 0)), (s.transform.localScale, s.alpha, s.transform.localPosition));
        e.b_Move_PingPong = true;
        e.MovePos();
        // Ping-pong carries the position past 2.5 towards Move_To and back under 1.5 towards
        // Move_From, with the tween still enabled.
        RunUntil(() => s.transform.localPosition.x > 2.5f);
        RunUntil(() => s.transform.localPosition.x < 1.5f);
        Assert.True(e.m_TweenPosition.enabled);
    }

    [Fact]
    public void NumberChangeCountsUpToItsTargetAndRestartsFromTheButton()
    {
        TUILabel l = Add<UILabel>().gameObject.AddComponent<TUILabel>();
        l.label = l.GetComponent<UILabel>();
        TestNumberChange t = l.gameObject.AddComponent<TestNumberChange>();
        t.label = l;
        t.time = 0.2f;
        // Waits until the counter is positive and the label shows that number.
        RunUntil(() => t.number > 0 && l.text == t.number.ToString());
        Engine.Step();
        // Clicks the button with this caption; one step later the count is expected to start over
        // at 1.
        GUI.Click("重新开始");
        Engine.Step();
        Assert.Equal("1", l.text);
    }
}
