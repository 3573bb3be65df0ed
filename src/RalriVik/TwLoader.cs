using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RalriVik
{
    /// <summary>
    /// Loads the asset bundles listed in the management file and hands out their assets. A
    /// bundle is looked for under persistentDataPath first (updated or unpacked copies), then
    /// under streamingAssetsPath (the shipped ones).
    /// </summary>
    internal class TwLoader : Singleton<TwLoader>
    {
        public enum TLEvent
        {
            STARTLOAD,      //开始加载脚本
        }

        /// <summary>
        /// The asset-bundle management file: one bundle name a line.
        /// </summary>
        private const string ABS_LIST = "assetbundles.txt";
        /// <summary>
        /// Packed resource file shipped in StreamingAssets, unpacked once into persistentDataPath.
        /// </summary>
        private const string PACK_FILE = "res.pack";
        private const string PACK_PREFS = "res_pack_unpacked";

        private Dictionary<string, AssetBundle> m_dicBundle = new Dictionary<string, AssetBundle>();

        public void LoadAssetBundles()
        {
            ITwCoroutine.RunCouroutine(LoadAssetBundlesCo());
        }

        private IEnumerator LoadAssetBundlesCo()
        {
            // Starts on the next frame, so that listeners the caller registers right after
            // LoadAssetBundles hear every event.
            yield return null;
            FireEvent(TwLoadStatus.加载资源开始, new TwEvtArgs(this, TwLoadStatus.加载资源开始));

            string pack = Application.streamingAssetsPath + "/" + PACK_FILE;
            if (File.Exists(pack) && PlayerPrefs.GetInt(PACK_PREFS) == 0)
            {
                byte[] bytes = File.ReadAllBytes(pack);
                long outSize = BitConverter.ToInt64(bytes, 5);
                long[] progress = new long[] { 0, outSize };
                MemoryStream output = new MemoryStream();
                XCommon.ZIP.DecompresFileForPath(output, bytes, (inSize, outDone) =>
                {
                    progress = new long[] { outDone, outSize };
                });
                // The unpacking runs on its own thread; its progress ({bytes written, outSize}) is
                // reported here, a frame at a time, until all of the output is there. UpdateUI
                // shows it in its next Update, so the last report is left a whole frame on screen.
                while (true)
                {
                    long[] cur = progress;
                    FireEvent(TwLoadStatus.解密资源文件, new TwEvtArgs(cur, TwLoadStatus.解密资源文件));
                    yield return null;
                    if (cur[0] >= outSize)
                    {
                        break;
                    }
                }
                XCommon.ZIP.ReadOutFiles(output, Application.persistentDataPath + "/");
                output.Dispose();
                PlayerPrefs.SetInt(PACK_PREFS, 1);
                yield return null;
            }

            string[] names = ReadBundleList();
            for (int i = 0; i < names.Length; i++)
            {
                GetAssetBundle(names[i]);
                FireEvent(TwLoadStatus.打包加载资源文件进度, new TwEvtArgs(new int[] { i + 1, names.Length }, TwLoadStatus.打包加载资源文件进度));
                FireEvent(TwLoadStatus.加密资源文件进度, new TwEvtArgs((float)(i + 1) / names.Length, TwLoadStatus.加密资源文件进度));
                yield return null;
            }

            FireEvent(TwLoadStatus.加载资源结束, new TwEvtArgs(this, TwLoadStatus.加载资源结束));

            FireEvent(TwLoadStatus.加载脚本开始, new TwEvtArgs(this, TwLoadStatus.加载脚本开始));
            FireEvent(TwEvent.INT_PARAM(TLEvent.STARTLOAD), new TwEvtArgs(this, TwEvent.INT_PARAM(TLEvent.STARTLOAD)));
            FireEvent(TwLoadStatus.加载脚本结束, new TwEvtArgs(this, TwLoadStatus.加载脚本结束));
        }

        private string[] ReadBundleList()
        {
            string path = FindPath(ABS_LIST, false);
            if (path == null)
            {
                Debug.LogError("TwLoader: can't find " + ABS_LIST);
                return new string[0];
            }
            List<string> names = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                {
                    names.Add(line.Trim());
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// The persistent copy of a file or bundle folder, else the shipped one, else null.
        /// </summary>
        private static string FindPath(string name, bool folder)
        {
            foreach (string root in new string[] { Application.persistentDataPath, Application.streamingAssetsPath })
            {
                string path = root + "/" + name;
                if (folder ? Directory.Exists(path) : File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// A bundle loaded before, or loaded now; null when it exists nowhere.
        /// </summary>
        public AssetBundle GetAssetBundle(string name)
        {
            AssetBundle bundle;
            if (m_dicBundle.TryGetValue(name, out bundle) && bundle != null)
            {
                return bundle;
            }
            string path = FindPath(name, true);
            bundle = path == null ? null : AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                Debug.LogError("TwLoader: can't load asset bundle " + name);
                return null;
            }
            m_dicBundle[name] = bundle;
            return bundle;
        }

        public UnityEngine.Object LoadAsset(string bundleName, string name)
        {
            AssetBundle bundle = GetAssetBundle(bundleName);
            return bundle == null ? null : bundle.LoadAsset(name);
        }

        public UnityEngine.Object LoadAsset(string bundleName, string name, Type systemTypeInstance)
        {
            AssetBundle bundle = GetAssetBundle(bundleName);
            return bundle == null ? null : bundle.LoadAsset(name, systemTypeInstance);
        }

        /// <summary>
        /// Loads the bundle that holds the scene, so that the scene can then be loaded by name.
        /// </summary>
        public bool LoadScene(string bundleName, string name)
        {
            return GetAssetBundle(bundleName) != null;
        }

        public GameObject GetTargetAtlas(string strAtlasName)
        {
            return LoadAsset("atlas", strAtlasName) as GameObject;
        }

        /// <summary>
        /// Loading runs as a coroutine, so there is nothing to poll each frame.
        /// </summary>
        internal void Update()
        {
        }
    }
}
