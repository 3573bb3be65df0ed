/*
 * Drives the asset-bundle loader through TwGameMain and records every loader event it sends. A
 * test writes bundle lists, bundle folders and a compressed pack into its data and persistent
 * folders, then loads. It checks the event order and what LoadAsset, GetTargetAtlas and LoadScene
 * return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using RalriVik;
using TwShell;
using UnityEngine;
using Xunit;

public class LoaderTests : GameTest
{
    readonly List<TwEvtArgs> events = new List<TwEvtArgs>();

    /// <summary>Binds the coroutine host, listens to every loader event and loads until script-load-over.</summary>
    void Load()
    {
        // Clearing events lets a second Load see only its own run. Event types 0 to 7 are all
        // registered, and loading is waited on until the status checked by RunUntil arrives.
        events.Clear();
        ITwCoroutine.BindCoroutineClass(new GameObject("GameMain"));
        foreach (int type in new[] { 0, 1, 2, 3, 4, 5, 6, 7 })
        {
            TwGameMain.RegistLoaderEvent(type, events.Add);
        }
        ITwLoader.LoadAssetBundles();
        RunUntil(() => events.Any(e => e.m_evtType == TwLoadStatus.加载脚本结束));
    }

    /// <summary>res.pack: a pack LZMA-compressed; returns the unpacked size.</summary>
    long PackFile(params (string path, string text)[] files)
    {
        // Writes the raw pack to a file first, then LZMA-compresses it into res.pack; the raw
        // length is what the unpack events report.
        byte[] raw = Pack(files);
        File.WriteAllBytes(Path.Combine(Root, "raw"), raw);
        XCommon.ZIP.CompressFileLZMA(Path.Combine(Root, "raw"), Path.Combine(Streaming, "res.pack"));
        return raw.Length;
    }

    [Fact]
    public void LoadsListedBundlesWithEventsInOrderAndUnpacksPackOnce()
    {
        WriteFile("Assets/StreamingAssets/assetbundles.txt", "old\n");
        // The persistent list replaces the shipped one and its blank line is skipped: two bundles
        // load, as the type 5 pairs {1,2} and {2,2} show.
        WriteFile("persistent/assetbundles.txt", "ui\n\natlas\n");
        Bundle("ui", ("Hero.txt", "shipped"));
        Bundle("atlas", ("Common.prefab", "{ \"name\": \"Common\" }"));
        // A big first entry keeps the unpacking thread busy for some frames.
        long size = PackFile(("big.bin", new string('a', 1 << 17)), ("ui/Hero.txt", "packed"));

        Load();

        // Runs of one event type collapse to a single entry, so repeated unpack reports count
        // once.
        int[] order = events.Select(e => e.m_evtType).Where((t, i) => i == 0 || t != events[i - 1].m_evtType).ToArray();
        Assert.Equal(new[] { 2, 7, 5, 6, 5, 6, 1, 3, 0, 4 }, order);
        long[][] unpacking = events.Where(e => e.m_evtType == 7).Select(e => (long[])e.m_sender).ToArray();
        Assert.True(unpacking.Length > 1);
        // Every type 7 report carries the full unpacked size as its second value, and the last
        // report has reached it in its first value.
        Assert.All(unpacking, u => Assert.Equal(size, u[1]));
        Assert.Equal(size, unpacking.Last()[0]);
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 2, 2 } }, events.Where(e => e.m_evtType == 5).Select(e => (int[])e.m_sender));
        // Type 6 carries 0.5 then 1, matching 1 of 2 and then 2 of 2 in the type 5 pairs.
        Assert.Equal(new[] { 0.5f, 1f }, events.Where(e => e.m_evtType == 6).Select(e => (float)e.m_sender));
        Assert.All(events.Where(e => e.m_evtType < 5), e => Assert.IsType<TwLoader>(e.m_sender));
        // The pack's ui/Hero.txt lands in the persistent folder, and LoadAsset returns it instead
        // of the shipped copy.
        Assert.Equal("packed", File.ReadAllText(Path.Combine(Persistent, "ui", "Hero.txt")));

        Assert.Equal("packed", ((TextAsset)ITwLoader.LoadAsset("ui", "Hero")).text);
        Assert.Equal("Common", ITwLoader.GetTargetAtlas("Common").name);
        Assert.IsType<GameObject>(ITwLoader.LoadAsset("atlas", "Common", typeof(GameObject)));
        Assert.True(ITwLoader.LoadScene("ui", "Level1"));

        // A later start with a fresh loader finds the pack already unpacked.
        Engine.Reset();
        // Clearing the loader singleton makes the next Load build a fresh loader.
        typeof(Singleton<TwLoader>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Load();
        // There are no unpack events the second time, while both bundles still load.
        Assert.DoesNotContain(events, e => e.m_evtType == 7);
        Assert.Equal(2, events.Count(e => e.m_evtType == 5));
    }

    [Fact]
    public void MissingBundleGivesNullOrFalse()
    {
        Assert.Null(ITwLoader.LoadAsset("none", "Hero"));
        Assert.False(ITwLoader.LoadScene("none", "Level1"));
        Assert.Null(ITwLoader.GetTargetAtlas("Common"));
        Assert.Contains("TwLoader: can't load asset bundle none", Log);
    }

    [Fact]
    public void WithoutBundleListLoadingStillEnds()
    {
        Load();
        Assert.Contains("TwLoader: can't find assetbundles.txt", Log);
        // With no list, the events of types 5, 6 and 7 are absent.
        Assert.Equal(new[] { 2, 1, 3, 0, 4 }, events.Select(e => e.m_evtType));
    }
}
