/*
 * Manages scene changes, map configuration loading and object preloading for the map layer.
 * ITwMapRoot is a static front to the TwMapRoot singleton. ChangeScene starts a coroutine that
 * resets the map and loads the scene asynchronously with activation held back. TwMapRoot.Update
 * raises the progress bar by at most one percent per call and fires LOADING_SCENE events, and at
 * 100 it lets the scene activate. The coroutine then reinitialises the map and waits until
 * TwPreloadObj has emptied its queue, which Update also drives, before firing LOAD_COMPLETE.
 * TwMapUtil reads binary scene layouts into map objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using RalriVik;
using TwUI;

namespace TwMap
{
    /// <summary>
    /// Values start at 1, so default(MAPOBJ_TYPE) is 0 and matches no member. The preload switch
    /// treats NORMAL and EFFECT alike as plain MapObj.
    /// </summary>
    public enum MAPOBJ_TYPE
    {
        NORMAL = 1,
        AVATER = 2,
        DROP = 3,
        EFFECT = 4
    };

    [Serializable]
    public struct ModelInfo
    {
        public string strMaterial;
        public string strAssetBundle;
        public PartInfo[] partInfo;
    };

    [Serializable]
    public struct PartInfo
    {
        public string parent;
        public string prefab;
        public string AssetTag;
    };

    public class TwLoadSceneEvtArgs : TwEvtArgs
    {
        /// <summary>
        /// Fraction from 0 to 1 as fired by TwMapRoot.Update, unlike TwMapUtil.progress, which runs
        /// from 0 to 100.
        /// </summary>
        public float progress;
        public string strScene;

        public TwLoadSceneEvtArgs(System.Object sender, int evtType, string str, float prog) 
            : base(sender, evtType)
        {
            progress = prog;
            strScene = str;
        }
    }

    public static class ITwMapRoot
    {
        /// <summary>
        /// Pass these cast to int to RegistEvent. LOADING_SCENE fires on every Update during a
        /// change; LOAD_COMPLETE fires once at the end.
        /// </summary>
        public enum EVENT_TYPE
        {
            LOADING_SCENE = 1,
            LOAD_COMPLETE = 2
        };

        public static void ChangeScene(string strScene)
        {
            Singleton<TwMapRoot>.Instance.ChangeScene(strScene);
        }

        public static void RegistEvent(int type, Action<TwEvtArgs> handler)
        {
            Singleton<TwMapRoot>.Instance.RegistEvent(type, handler);
        }

        public static TwMap GetCurrentMap()
        {
            return Singleton<TwMapRoot>.Instance.GetCurrentMap();
        }

        public static string GetCurSceneName()
        {
            return Singleton<TwMapRoot>.Instance.GetCurSceneName();
        }
    };

    internal class TwMapRoot : Singleton<TwMapRoot>
    {
        private string m_strScene = "";
        /// <summary>
        /// False from the start of the async load until preloading finishes; while false, new
        /// ChangeScene calls are ignored and Update sends progress.
        /// </summary>
        private bool m_bChangeOver = true;
        private TwMap m_SingleMap;

        private AsyncOperation m_async;
        /// <summary>
        /// Displayed percent from 0 to 100. It trails the real load progress and rises by at most
        /// one per Update.
        /// </summary>
        private int m_CurrProgress;

        internal void ChangeScene(string strScene)
        {
            if (false == m_bChangeOver)
            {
                return;
            }

            // The scene must first load through ITwLoader; on failure nothing changes and no event
            // fires.
            if (false == ITwLoader.LoadScene("scene", strScene))
            {
                return;
            }
            TwMapUtil.progress = 0;
            m_CurrProgress = 0;
            ITwCoroutine.RunCouroutine(LoadScene(strScene));
        }

        internal string GetCurSceneName()
        {
            return m_strScene;
        }

        private IEnumerator LoadScene(string strScene)
        {
            m_strScene = strScene;
            if (null == m_SingleMap)
            {
                m_SingleMap = new TwMap();
            }
            // The single TwMap is reused across scenes and cleared before the old assets are
            // unloaded.
            m_SingleMap.ResetAll();
            Resources.UnloadUnusedAssets();
            m_async = Application.LoadLevelAsync(strScene);
            m_bChangeOver = false;
            // With activation off, Unity holds the load at 0.9 progress and the operation does not
            // complete. This yield therefore ends only after Update sets allowSceneActivation once
            // the bar reaches 100.
            m_async.allowSceneActivation = false;
            yield return m_async;

            ITwUIRoot.CloseDlgByChgScene();
            m_SingleMap.InitNewScene();
            // The new scene is active, but completion waits for the preload queue. Update keeps
            // firing LOADING_SCENE at 1.0 during this wait because m_bChangeOver is still false.
            while (!Singleton<TwPreloadObj>.Instance.IsPreloadOver())
            {
                yield return m_async;
            }

            m_bChangeOver = true;

            TwEvtArgs loadComplete = new TwEvtArgs(this, (int)ITwMapRoot.EVENT_TYPE.LOAD_COMPLETE);
            FireEvent((int)ITwMapRoot.EVENT_TYPE.LOAD_COMPLETE, loadComplete);
        }

        internal void Update()
        {
            Singleton<TwPreloadObj>.Instance.Update();

            if (!m_bChangeOver)
            {
                if (null == m_async)
                {
                    return;
                }
                int npro = 0;
                // Progress stalls at 0.9 while activation is held, so any value at or above it
                // counts as fully loaded. For example, 0.45 becomes 45.
                if (m_async.progress < 0.9f)
                {
                    npro = (int)(m_async.progress * 100);
                }
                else
                {
                    npro = 100;
                }
                if (m_CurrProgress < npro)
                {
                    // One step per call smooths the bar. If the load reports 45 and the bar shows
                    // 40, this frame shows 41, so reaching 100 takes at least 100 Update calls.
                    ++m_CurrProgress;
                }
                float pro = ((float)m_CurrProgress) / 100;
                TwLoadSceneEvtArgs args = new TwLoadSceneEvtArgs(this, (int)ITwMapRoot.EVENT_TYPE.LOADING_SCENE, m_strScene, pro);
                FireEvent((int)ITwMapRoot.EVENT_TYPE.LOADING_SCENE, args);

                if (m_CurrProgress == 100)
                {
                    m_async.allowSceneActivation = true;
                }
            }
        }

        internal TwMap GetCurrentMap()
        {
            return m_SingleMap;
        }
    };

    public static class TwMapUtil
    {
        /// <summary>
        /// Percentage from 0 to 100 of the config bytes read by ReadMapConf.
        /// </summary>
        public static float progress = 0;
        public static sVetor3[] CameraPaths;
        static private int MAPOBJ_INDEX = 0;
        
        public static void ReadMapConf(string strScene)
        {
            TextAsset ta = ITwLoader.LoadAsset("sceneconf", strScene) as TextAsset;
            if (null == ta)
            {
                TwLog.e("load asset error, name is " + strScene);
                return;
            }
            // Each record is four length-prefixed strings (object name, asset name, asset tag,
            // parent name), then a position of three Int32 values and a scale and a rotation of
            // three Int16 values each, all in hundredths.
            BinaryReader reader = new BinaryReader(new MemoryStream(ta.bytes));

            int size = ta.bytes.Length;

            if (size > 0)
            {
                while (reader.PeekChar() > -1)
                {
                    progress = (float)reader.BaseStream.Position / size * 100;
                    string cname = reader.ReadString();
                    string name = reader.ReadString();
                    string tag = reader.ReadString();
                    string parentname = reader.ReadString();
                    Vector3 pos = GetVector3ByInt32(reader);
                    Vector3 scale = GetVector3(reader);
                    Vector3 rotation = GetVector3(reader);
                    GameObject parentobj = null;
                    // "noparent" marks a root object; any other name must already exist in the
                    // scene, such as an earlier record.
                    if (parentname != "noparent")
                    {
                        parentobj = GameObject.Find(parentname);
                        if (null == parentobj)
                        {
                            TwLog.e("can't find parent, parnetname is " + parentname + " childname is " + cname);
                            // The whole record has already been read, so skipping it leaves the
                            // reader at the next record.
                            continue;
                        }
                    }
                    UnityEngine.Object asset = ITwLoader.LoadAsset(tag, name);
                    if (asset)
                    {
                        GameObject go = UnityEngine.Object.Instantiate(asset, pos, Quaternion.Euler(rotation)) as GameObject;
                        go.transform.localScale = scale;
                        go.name = cname;
                        if (parentname != "noparent")
                        {
                            go.transform.parent = parentobj.transform;
                        }
                        // Objects carrying a Model are registered as avatars, so mapAvater casts
                        // work on them; all others become NORMAL.
                        if (null != go.GetComponent<Model>())
                        {
                            Singleton<TwMapRoot>.Instance.GetCurrentMap().AddMapObj(go, asset.GetHashCode(), MAPOBJ_TYPE.AVATER);
                        }
                        else
                        {
                            Singleton<TwMapRoot>.Instance.GetCurrentMap().AddMapObj(go, asset.GetHashCode(), MAPOBJ_TYPE.NORMAL);
                        }
                    }
                    else
                    {
                        TwLog.e("can't find prefab, name is " + name + " tag is " + tag);
                    }
                }
                progress = (float)reader.BaseStream.Position / size * 100;
            }
        }

        public static MapAvater mapAvater(int id)
        {
            // The cast throws if the id belongs to an object that is not a MapAvater.
            return (MapAvater)ITwMapRoot.GetCurrentMap().GetMapObj(id);
        }

        public static MapAvater mapAvater(GameObject prefab, MAPOBJ_TYPE type = MAPOBJ_TYPE.AVATER)
        {
            MapObj mapObj = ITwMapRoot.GetCurrentMap().AddPrefabObj(prefab, type);
            // The new object is fetched back by its id to obtain it as a MapAvater.
            return (MapAvater)ITwMapRoot.GetCurrentMap().GetMapObj(mapObj.m_nId);
        }
        public static Vector3 GetVector3(BinaryReader reader)
        {
            // Int16 hundredths limit these values to -327.68 through 327.67 with 0.01 steps; 150
            // reads as 1.5. Positions use the Int32 variant for a wider range.
            float x = reader.ReadInt16() / 100.0f;
            float y = reader.ReadInt16() / 100.0f;
            float z = reader.ReadInt16() / 100.0f;
            return new Vector3(x, y, z);
        }

        public static Vector3 GetVector3ByInt32(BinaryReader reader)
        {
            float x = reader.ReadInt32() / 100.0f;
            float y = reader.ReadInt32() / 100.0f;
            float z = reader.ReadInt32() / 100.0f;
            return new Vector3(x, y, z);
        }

        public static int GetMapObjIndex()
        {
            // Pre-increment makes the first index 1, so 0 is never handed out by this counter.
            return ++MAPOBJ_INDEX;
        }
    };
    
    /*****************     Follow Camera Move *********************/
    public enum ThirdPersonCameraMoveEffect
    {
        low, middle, height
    }

    [Serializable]
    public struct CameraPathPoint
    {
        public sVetor3[] paths;
    }

    [Serializable]
    public struct sVetor3
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// Queues prefabs by name and instantiates them into TwMapPool over successive frames.
    /// TwMapRoot.Update drives it, and scene loading waits on IsPreloadOver.
    /// </summary>
    internal class TwPreloadObj : Singleton<TwPreloadObj>
    {
        bool b_IsPreloadOver = true;
        /// <summary>
        /// True while PreloadCouroutine runs, so Update starts only one at a time.
        /// </summary>
        bool b_IsPreloading = false;
        private Queue<String> m_QueuePreload = new Queue<String>();
        /// <summary>
        /// Parallel to m_QueuePreload: AddPreloadObj enqueues one entry in each and the coroutine
        /// dequeues one from each, so they stay paired.
        /// </summary>
        private Queue<MAPOBJ_TYPE> m_MapObjTypeQueue = new Queue<MAPOBJ_TYPE>();

        public void Update()
        {
            if (b_IsPreloadOver || b_IsPreloading)
            {
                return;
            }
            if (m_QueuePreload.Count <= 0)
            {
                return;
            }
            b_IsPreloading = true;
            ITwCoroutine.RunCouroutine(PreloadCouroutine());
        }

        private IEnumerator PreloadCouroutine()
        {
            // Count is checked on each pass, so items added while the coroutine runs are handled
            // in the same run.
            while (m_QueuePreload.Count > 0)
            {
                GameObject preload = ITwLoader.LoadAsset("prefab", m_QueuePreload.Dequeue()) as GameObject;
                MAPOBJ_TYPE type = m_MapObjTypeQueue.Dequeue();
                if (null != preload)
                {
                    GameObject newObj = UnityEngine.Object.Instantiate(preload);
                    MapObj obj = null;
                    switch (type)
                    {
                        case MAPOBJ_TYPE.AVATER:
                            obj = new MapAvater(newObj, preload.GetHashCode());
                            break;
                        case MAPOBJ_TYPE.DROP:
                            obj = new MapDrop(newObj, preload.GetHashCode());
                            break;
                        default:
                            obj = new MapObj(newObj, preload.GetHashCode());
                            break;
                    }
                    // Marked to keep before pooling so the pooled copy is treated as preloaded.
                    obj.m_Keep = true;
                    Singleton<TwMapPool>.Instance.PushMapObj(obj);
                    // Yields one frame per instantiated object; names that fail to load are
                    // skipped without waiting a frame.
                    yield return null;
                }
            }
            b_IsPreloadOver = true;
            b_IsPreloading = false;
        }
        
        public void AddPreloadObj(string name, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL)
        {
            m_QueuePreload.Enqueue(name);
            m_MapObjTypeQueue.Enqueue(type);
            // Marks preloading unfinished until the queue drains, which holds LoadScene's final
            // wait.
            b_IsPreloadOver = false;
        }

        public bool IsPreloadOver()
        {
            return b_IsPreloadOver;
        }
    };
}
