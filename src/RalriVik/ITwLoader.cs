/*
 * Static entry points for asset loading, each forwarding unchanged to the shared TwLoader
 * instance, plus enums for unload modes, resource kinds and load events. TwAudio loads through
 * LoadAsset with the bundle name "sound" and treats a null or non-clip result as not found.
 */
using System;
using UnityEngine;

namespace RalriVik
{
    // 加載資源
    public static class ITwLoader
    {
        /// <summary>
        /// 原資產加載
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static UnityEngine.Object LoadAsset(string bundleName, string name)
        {            
            return Singleton<TwLoader>.Instance.LoadAsset(bundleName, name);
        }

        /// <summary>
        /// 原資產用系統類加載
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static UnityEngine.Object LoadAsset(string bundleName, string name, Type systemTypeInstance)
        {
            return Singleton<TwLoader>.Instance.LoadAsset(bundleName, name, systemTypeInstance);
        }

        /// <summary>
        /// 加載資源場景
        /// </summary>
        /// <param name="name"></param>
        public static bool LoadScene(string bundleName, string name)
        {
            return Singleton<TwLoader>.Instance.LoadScene(bundleName, name);
        }

        /// <summary>
        /// 加載AssetBundle管理文件
        /// </summary>
        public static void LoadAssetBundles()
        {
            Singleton<TwLoader>.Instance.LoadAssetBundles();
        }


        public static GameObject GetTargetAtlas(string strAtlasName)
        {
            return Singleton<TwLoader>.Instance.GetTargetAtlas(strAtlasName);
        }

        /// <summary>
        /// Numbered from 0: UNLOAD_IMMEDIATE is 0, UNLOAD_AUTO 1 and UNLOAD_MANUAL 2.
        /// </summary>
        public enum LOADER_TYPE
        {
            UNLOAD_IMMEDIATE = 0,
            UNLOAD_AUTO,
            UNLOAD_MANUAL,
        }

        /// <summary>
        /// Starts at 1, so 0 is no member: TEXT is 1 through SCENE at 6.
        /// </summary>
        public enum RES_TYPE
        {
            TEXT = 1,
            TEXTURE,
            AUDIO,
            MOVIE,
            ASSET_BUNDLE,            
            SCENE,
            /// <summary>
            /// MAX is 7, one past SCENE, so counting from TEXT up to but not including MAX visits
            /// the six kinds.
            /// </summary>
            MAX,    //最大量
        }

        /// <summary>
        /// Also starts at 1: BASE_ASSET_OVER is 1 through PACK_DEC at 7.
        /// </summary>
        public enum EVENT_TYPE
        {
            BASE_ASSET_OVER = 1,
            START_LOAD_ABS,            
            SCRIPT_LOAD,
            SCRIPT_LOAD_OVER,
            PACK_BUILD,
            LOAD_PACK,
            PACK_DEC
        };         
    }



}
