/*
 * Checks the map layer. It covers scene changes driven one game frame at a time, map objects added
 * to and deleted from a TwMap, and object records read from a scene config. It also covers the
 * pool that keeps deleted objects for reuse, preloads copies and releases them after a clear time.
 * MapKit holds shared setup. The MapTests constructor gives each test the coroutine host, an
 * initialised pool and a prefab bundle with Tree, Rock and a Guard carrying Model and
 * CharacterController.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalriVik;
using TwMap;
using UnityEngine;
using Xunit;

/// <summary>Shared by the map, camera and avatar tests.</summary>
static class MapKit
{
    /// <summary>Coroutine host and map pool as TwRoot sets them up.</summary>
    public static void Host()
    {
        ITwCoroutine.BindCoroutineClass(new GameObject("GameMain"));
        Singleton<TwMapPool>.Instance.Init();
    }

    /// <summary>ChangeScene, then game frames (TwGameMain.Update + Engine.Step) until LOAD_COMPLETE.</summary>
    public static bool Load(string scene)
    {
        bool done = false;
        // Each call registers a new LOAD_COMPLETE handler, and the loop gives up after 300 frames,
        // so a stalled load returns false instead of hanging.
        ITwMapRoot.RegistEvent((int)ITwMapRoot.EVENT_TYPE.LOAD_COMPLETE, e => done = true);
        ITwMapRoot.ChangeScene(scene);
        for (int i = 0; i < 300 && !done; i++)
        {
            TwShell.TwGameMain.Update();
            Engine.Step();
        }
        return done;
    }

    public static GameObject Asset(string name) => (GameObject)ITwLoader.LoadAsset("prefab", name);

    /// <summary>
    /// Compares by distance within a small tolerance because transform values come back as floats;
    /// the message shows both vectors.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
}

public class MapTests : GameTest
{
    public MapTests()
    {
        MapKit.Host();
        Bundle("prefab", ("Tree.prefab", "{}"), ("Rock.prefab", "{}"),
            ("Guard.prefab", """{"components": [{"type": "Model"}, {"type": "CharacterController"}]}"""));
    }

    [Fact]
    public void ChangeSceneClimbsOneStepPerUpdateAndCompletesAfterPreloads()
    {
        Bundle("scene", ("Town.unity", ""));
        GameObject cam = new GameObject("Cam");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // Kept across the scene load, so the loaded map can find it by its MainCamera tag.
        Object.DontDestroyOnLoad(cam);
        var progress = new List<float>();
        ITwMapRoot.RegistEvent((int)ITwMapRoot.EVENT_TYPE.LOADING_SCENE, e =>
        {
            progress.Add(((TwLoadSceneEvtArgs)e).progress);
            // Asks for a change to Other on every progress report, yet the load still ends in
            // Town.
            ITwMapRoot.ChangeScene("Other");
            // The Tree preload is added only the first time progress reaches 1, and pooled shows
            // it is in the pool by LOAD_COMPLETE.
            if (progress.Count(p => p == 1) == 1)
            {
                ITwPreloadObj.AddPreloadObj("Tree");
            }
        });
        bool? pooled = null;
        ITwMapRoot.RegistEvent((int)ITwMapRoot.EVENT_TYPE.LOAD_COMPLETE,
            e => pooled = Singleton<TwMapPool>.Instance.CheckMapObj(MapKit.Asset("Tree")));
        Assert.True(MapKit.Load("Town"));
        // Progress climbs 0.01 per report from 0 to 1, and 1 first appears at report 100, so no
        // value repeats before it.
        Assert.Equal(Enumerable.Range(0, 101).Select(i => i / 100f), progress.Distinct());
        Assert.Equal(100, progress.IndexOf(1f));
        Assert.True(pooled);
        Assert.Equal("Town", ITwMapRoot.GetCurSceneName());
        Assert.Same(cam, ITwMapRoot.GetCurrentMap().GetMainCamera().m_SelfObj);
        // GetCamera by name and GetMainCamera return the same wrapper.
        Assert.Same(ITwMapRoot.GetCurrentMap().GetCamera("Cam"), ITwMapRoot.GetCurrentMap().GetMainCamera());
    }

    [Fact]
    public void MissingSceneBundleIgnoresTheChange()
    {
        ITwMapRoot.ChangeScene("Town");
        // Without a scene bundle the scene name stays empty and there is no current map.
        Assert.Equal("", ITwMapRoot.GetCurSceneName());
        Assert.Null(ITwMapRoot.GetCurrentMap());
    }

    [Fact]
    public void MapObjectsAreAddedFoundAndDeletedOnce()
    {
        var map = new TwMap.TwMap();
        MapObj o = map.AddPrefabObj(MapKit.Asset("Tree"), new Vector3(1, 2, 3), Vector3.one * 2, new Vector3(0, 90, 0));
        Assert.Same(o, map.GetMapObj(o.m_nId));
        MapKit.Near(new Vector3(1, 2, 3), o.m_self.transform.position);
        MapKit.Near(Vector3.one * 2, o.m_self.transform.localScale);
        Assert.Equal(90f, o.m_self.transform.eulerAngles.y, 2);
        Assert.True(map.DelMapObj(o.m_nId));
        Assert.Null(map.GetMapObj(o.m_nId));
        // A second delete of the same id returns false.
        Assert.False(map.DelMapObj(o.m_nId));
    }

    /// <summary>Name, asset, bundle, parent; position (123.45, 0, -2), scale 1.5, rotation (0, 90, 0).</summary>
    static void Record(BinaryWriter w, string name, string asset, string parent)
    {
        // Each record writes four strings, three ints and six shorts. The reads turn 12345 and
        // -200 into 123.45 and -2, and 150 and 9000 into 1.5 and 90, so every number is in
        // hundredths.
        foreach (string s in new[] { name, asset, "prefab", parent })
        {
            w.Write(s);
        }
        foreach (int v in new[] { 12345, 0, -200 })
        {
            w.Write(v);
        }
        foreach (short v in new short[] { 150, 150, 150, 0, 9000, 0 })
        {
            w.Write(v);
        }
    }

    [Fact]
    public void ReadMapConfPlacesRecordedObjects()
    {
        Bundle("scene", ("Town.unity", ""));
        Assert.True(MapKit.Load("Town"));
        new GameObject("Holder").transform.position = new Vector3(5, 0, 0);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        Record(w, "Rock1", "Rock", "noparent");
        // Lost names a parent that does not exist and Ghost an asset that does not exist; neither
        // is placed.
        Record(w, "Lost", "Rock", "Nowhere");
        Record(w, "Ghost", "Nope", "noparent");
        Record(w, "Guard1", "Guard", "Holder");
        Directory.CreateDirectory(Path.Combine(Streaming, "sceneconf"));
        File.WriteAllBytes(Path.Combine(Streaming, "sceneconf", "Town"), ms.ToArray());

        TwMapUtil.ReadMapConf("Town");

        GameObject rock = GameObject.Find("Rock1"), guard = GameObject.Find("Guard1");
        MapKit.Near(new Vector3(123.45f, 0, -2), rock.transform.position);
        MapKit.Near(Vector3.one * 1.5f, rock.transform.localScale);
        Assert.Equal(90f, rock.transform.eulerAngles.y, 2);
        // Map objects are looked up by the GameObject instance id, and a plain prefab has the
        // NORMAL type.
        Assert.Equal(MAPOBJ_TYPE.NORMAL, ITwMapRoot.GetCurrentMap().GetMapObj(rock.GetInstanceID()).GetObjType());
        Assert.Equal("Holder", guard.transform.parent.name);
        // Guard sits under Holder at x 5 yet keeps the recorded world position, and its Model and
        // CharacterController make it an avatar.
        MapKit.Near(new Vector3(123.45f, 0, -2), guard.transform.position);
        Assert.NotNull(TwMapUtil.mapAvater(guard.GetInstanceID()));
        Assert.Null(GameObject.Find("Lost"));
        Assert.Null(GameObject.Find("Ghost"));
        Assert.Equal(100f, TwMapUtil.progress);
    }

    [Fact]
    public void PooledObjectIsReusedForItsOwnPrefab()
    {
        var map = new TwMap.TwMap();
        GameObject tree = MapKit.Asset("Tree");
        MapObj first = map.AddPrefabObj(tree, new Vector3(1, 0, 0), Vector3.one, Vector3.zero);
        map.DelMapObj(first.m_nId);
        // Deleting hides the object instead of destroying it, and adding a Rock does not take the
        // pooled Tree.
        Assert.False(first.m_self.activeInHierarchy);
        Assert.NotSame(first.m_self, map.AddPrefabObj(MapKit.Asset("Rock")).m_self);
        MapObj again = map.AddPrefabObj(tree, new Vector3(0, 5, 0), Vector3.one, Vector3.zero);
        Assert.Same(first.m_self, again.m_self);
        Assert.True(again.m_self.activeInHierarchy);
        // Reuse reactivates the same object, clears its parent and moves it to the new position.
        Assert.Null(again.m_self.transform.parent);
        MapKit.Near(new Vector3(0, 5, 0), again.m_self.transform.position);
    }

    [Fact]
    public void DeletingAPooledObjectDestroysThatOneAndKeepsTheOthers()
    {
        var map = new TwMap.TwMap();
        TwMapPool pool = Singleton<TwMapPool>.Instance;
        GameObject tree = MapKit.Asset("Tree");
        MapObj first = map.AddPrefabObj(tree), last = map.AddPrefabObj(tree);
        map.DelMapObj(first.m_nId);
        map.DelMapObj(last.m_nId);
        pool.DelMapObj(first);
        Engine.Step();
        // Unity's overloaded bool is false once Destroy has taken effect after the step; the pool
        // then yields last once and null after that.
        Assert.False(first.m_self);
        Assert.Same(last, pool.PopMapObj(tree));
        Assert.Null(pool.PopMapObj(tree));
    }

    [Fact]
    public void PreInitMapObjFillsPoolThenFiresPreloadComplete()
    {
        TwMapPool pool = Singleton<TwMapPool>.Instance;
        GameObject tree = MapKit.Asset("Tree"), guard = MapKit.Asset("Guard");
        int fired = 0;
        pool.RegistEvent((int)ITwMapPool.EVENT_TYPE.PRELOAD_COMPLETE, e => fired++);
        // Two Trees and one Guard of type AVATER are made over several frames.
        ITwMapPool.PreInitMapObj(tree, 2);
        ITwMapPool.PreInitMapObj(guard, 1, MAPOBJ_TYPE.AVATER);

        RunUntil(() =>
        {
            TwShell.TwGameMain.Update();
            return fired > 0;
        });
        for (int i = 0; i < 5; i++)
        {
            TwShell.TwGameMain.Update();
            Engine.Step();
        }

        // The extra frames show that PRELOAD_COMPLETE fires only once.
        Assert.Equal(1, fired);
        Assert.IsType<MapAvater>(pool.PopMapObj(guard));
        Assert.NotSame(pool.PopMapObj(tree).m_self, pool.PopMapObj(tree).m_self);
        Assert.Null(pool.PopMapObj(tree));
    }

    [Fact]
    public void TimedReleaseDropsPooledObjectsNotKeptAndZeroReleaseTimeIsRefused()
    {
        var map = new TwMap.TwMap();
        TwMapPool pool = Singleton<TwMapPool>.Instance;
        GameObject tree = MapKit.Asset("Tree");
        TwMap.TwMap.SetPoolClearTime(1);
        // The zero release time is refused, and the loose object is still released by later
        // updates.
        pool.SetReleaseTime(0);
        TwShell.TwGameMain.Update();
        MapObj kept = map.AddPrefabObj(tree), loose = map.AddPrefabObj(tree);
        kept.m_Keep = true;
        map.DelMapObj(kept.m_nId);
        map.DelMapObj(loose.m_nId);
        TwShell.TwGameMain.Update();
        Engine.Step();
        // One frame after the deletes, the loose object still exists.
        Assert.True(loose.m_self);

        RunUntil(() =>
        {
            TwShell.TwGameMain.Update();
            return !loose.m_self;
        });

        Assert.True(kept.m_self);
        Assert.True(pool.CheckMapObj(tree));
        // The kept object survives the release and stays in the pool, yet a new Tree add gets a
        // different object.
        Assert.NotSame(kept.m_self, map.AddPrefabObj(tree).m_self);
        Assert.True(pool.CheckMapObj(tree));
    }
}
