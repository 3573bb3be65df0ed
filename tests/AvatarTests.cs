/*
 * Tests the MapAvater wrapper around a hero prefab loaded into the Town map. The constructor
 * writes config entries and an empty language file, initialises TwKVconfig, hosts MapKit, builds
 * scene and prefab bundles from JSON (the hero, two weapons, a short particle effect and an
 * animation clip with events), loads Town and wraps the Hero asset with TwMapUtil.mapAvater. The
 * tests then drive the avatar's animator, animation-event callbacks, pooled effects, body and
 * weapon switching and material effects, stepping the engine where results only appear on later
 * frames.
 */
using System.Collections.Generic;
using TwMap;
using UnityEngine;
using Xunit;

public class AvatarTests : GameTest
{
    /// <summary>
    /// Model's T_AvatarPos refers to the Hand child, which the weapon test expects weapons to be
    /// parented to; m_HeroBodyList names two bodies, A and B, each with its own SkinnedMeshRenderer
    /// for the material checks.
    /// </summary>
    const string Hero = """
      {"components": [
        {"type": "CharacterController"},
        {"type": "Animator", "fields": {"m_Behaviours": [{"type": "AnimatorEvent"}]}},
        {"type": "Model", "fields": {"T_AvatarPos": [{"ref": "Hand"}], "m_HeroBodyList": [
            {"modelName": "A", "modelPrefab": {"ref": "A"}}, {"modelName": "B", "modelPrefab": {"ref": "B"}}]}}],
      "children": [{"name": "Hand", "position": [1, 0, 0]},
        {"name": "A", "components": [{"type": "SkinnedMeshRenderer"}]},
        {"name": "B", "components": [{"type": "SkinnedMeshRenderer"}]}]}
      """;

    readonly MapAvater av;
    readonly Transform hand;

    public AvatarTests()
    {
        // Entry 130 holds a colour and a float; after passing 130 the tests read them back as
        // Color.green and a _LightUp of 1.5.
        WriteConfig("conf.conf", "122=255,0,0,255", "123=0.05", "130=0,255,0,255;1.5");
        WriteConfig("english.csv");
        RalriVik.TwKVconfig.Init();
        MapKit.Host();
        Bundle("scene", ("Town.unity", ""));
        // Fx's only particle system does not loop and lasts 0.1 s, so the effect ends quickly;
        // swing.anim is 0.05 s long, with events at 0.01 and 0.02 that carry "swing" and "hit".
        Bundle("prefab", ("Hero.prefab", Hero), ("Sword.prefab", "{}"), ("Axe.prefab", "{}"),
            ("Fx.prefab", """
                {"children": [{"name": "Spark", "components": [
                {"type": "ParticleSystem", "fields": {"loop": false, "duration": 0.1, "startLifetime": 0.05}}]}]}
                """),
            ("swing.anim", """
                {"length": 0.05, "events": [{"time": 0.01, "functionName": "OnActionCallBack", "stringParameter": "swing"},
                {"time": 0.02, "functionName": "OnAnimationCallBack", "stringParameter": "hit"}]}
                """));
        Assert.True(MapKit.Load("Town"));
        av = TwMapUtil.mapAvater(MapKit.Asset("Hero"));
        hand = av.m_self.transform.Find("Hand");
    }

    /// <summary>
    /// Reads the material of the named body child, where the body and flash effects are checked.
    /// </summary>
    Material Body(string name) => av.m_self.transform.Find(name).GetComponent<SkinnedMeshRenderer>().material;

    [Fact]
    public void AvatarSetsAnimatorAndReportsFinishedAction()
    {
        av.SetAction("state", 2);
        av.SetBool("run", true);
        Assert.Equal(2, av.m_Animator.GetInteger("state"));
        Assert.True(av.m_Animator.GetBool("run"));
        var finished = new List<int>();
        // The callback receives the avatar id and a state hash; after SetTrigger("Attack") and
        // then Play("Idle"), the test expects exactly one report, for Attack.
        av.SetActionFinish((id, hash) => finished.AddRange(new[] { id, hash }));
        av.SetTrigger("Attack");
        av.Play("Idle");
        Assert.Equal(new[] { av.m_nId, Animator.StringToHash("Attack") }, finished);
        Engine.Step();
        // A speed of 1e9 finishes the turn in one call; the expected angles have yaw 90 and no
        // pitch, even though the target is 5 units up.
        av.LookAtPlayer(new Vector3(3, 5, 0), 1e9f);
        MapKit.Near(new Vector3(0, 90, 0), av.m_self.transform.eulerAngles);
    }

    [Fact]
    public void AnimationEventsReachActionCallbacks()
    {
        var got = new List<string>();
        // Both listeners add to got, and the expected order, "swing" then "hit", follows the
        // clip's event times.
        av.SetActionCallBack(got.Add);
        av.m_self.AddComponent<AnimationEventCommon>().mCallback = got.Add;
        Animation anim = av.m_self.AddComponent<Animation>();
        anim.clip = (AnimationClip)RalriVik.ITwLoader.LoadAsset("prefab", "swing");
        anim.Play();
        RunUntil(() => got.Count == 2, 2);
        Assert.Equal(new[] { "swing", "hit" }, got);
    }

    [Fact]
    public void EffectGoesBackToPoolWhenItsTimeEnds()
    {
        TwMap.TwMap map = ITwMapRoot.GetCurrentMap();
        // The effect is parented to the mount point and registered as a map object until it ends.
        GameObject fx = av.CreateEffect("Fx", hand);
        Assert.Same(hand, fx.transform.parent);
        Assert.NotNull(map.GetMapObj(fx.GetInstanceID()));
        // Once its particle time runs out, the effect leaves the map and is deactivated, while its
        // Spark child stays active itself, ready for reuse.
        RunUntil(() => map.GetMapObj(fx.GetInstanceID()) == null, 2);
        Assert.False(fx.activeInHierarchy);
        Assert.True(fx.transform.Find("Spark").gameObject.activeSelf);
        // Adding Fx again returns the very same GameObject from the pool.
        Assert.Same(fx, map.AddPrefabObj(MapKit.Asset("Fx")).m_self);
        Assert.Null(av.CreateEffect("Nope", hand));
    }

    [Fact]
    public void BodySwitchShowsNamedBodyAndUnknownNameShowsFirst()
    {
        // Shows B, hides A and applies config 130 to B's material.
        av.SetChangeHeroModel("B", 130);
        Assert.False(av.m_self.transform.Find("A").gameObject.activeSelf);
        Assert.True(av.m_self.transform.Find("B").gameObject.activeSelf);
        Assert.Equal(1.5f, Body("B").GetFloat("_LightUp"));
        Assert.Equal(Color.green, Body("B").GetColor("_Color"));
        // An unknown name falls back to the first listed body.
        av.SetChangeHeroModel("Nope");
        Assert.True(av.m_self.transform.Find("A").gameObject.activeSelf);
        Assert.False(av.m_self.transform.Find("B").gameObject.activeSelf);
    }

    [Fact]
    public void WeaponReplacesTheOneOnItsMountPoint()
    {
        // A weapon mounts on Hand at zero local offset.
        GameObject sword = av.SetChangeOtherModel("Sword");
        Assert.Same(hand, sword.transform.parent);
        MapKit.Near(Vector3.zero, sword.transform.localPosition);
        // The new weapon replaces the old one, which is gone after one Step; setting the weapon
        // already mounted returns null.
        GameObject axe = av.SetChangeOtherModel("Axe");
        Engine.Step();
        Assert.False(sword);
        Assert.Same(hand, axe.transform.parent);
        Assert.Null(av.SetChangeOtherModel("Axe"));
    }

    [Fact]
    public void DamageFlashFadesAndFlowLightComesFromConfig()
    {
        Engine.Step();
        // The flash starts red and must fade to black within RunUntil's limit of 1.
        av.DamageFlashEffect();
        Assert.Equal(Color.red, Body("A").GetColor("_FlashColor"));
        RunUntil(() => Body("A").GetColor("_FlashColor") == Color.black, 1);
        // Flow light 130 reaches every body, including the hidden B, and 0 resets _LightUp to 0
        // and _Color to white.
        av.OpenFlowLight(130);
        Assert.Equal(1.5f, Body("A").GetFloat("_LightUp"));
        Assert.Equal(Color.green, Body("B").GetColor("_Color"));
        av.OpenFlowLight(0);
        Assert.Equal(0f, Body("B").GetFloat("_LightUp"));
        Assert.Equal(Color.white, Body("B").GetColor("_Color"));
    }
}
