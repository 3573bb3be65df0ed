/*
 * Starts iTween move animations and keeps a completion callback, with its arguments, for each one.
 * MoveTo launches the tween, gives it an index not already present in dicTweens, sets onComplete
 * as the tween's completion handle and records the caller's callback under that index. onComplete
 * later looks the index up, drops the record and calls the stored callback with the stored
 * arguments. All of this state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace RalriVik
{
    /// <summary>
    /// iTweenéå¸¸ä¸ªå¯¹åè½æ©å±ç±»
    /// </summary>
    public class iTweenExpand
    {
        public class iTweenInfo
        {
            public int nIndex;
            public System.Object[] nArgs;
            public System.Action<System.Object[]> onCompelteHandle;
        }

        /// <summary>
        /// Pending callbacks by tween index; an entry exists from MoveTo until onComplete takes it
        /// out.
        /// </summary>
        static Dictionary<int, iTweenInfo> dicTweens = new Dictionary<int, iTweenInfo>();
        public static int nIndex = 0;

        /// <summary>
        /// æ»å¨ç»æï¼é¿å¼ç¨æ£æ¥ååæ¯å¤çå®ææ»å¨ç»
        /// </summary>
        /// <param name="index">æ»å¨ç»ç´¢å¼å·</param>
        public static void onComplete(int index)
        {
            if (dicTweens.ContainsKey(index))
            {
                iTweenInfo tweenInfo = dicTweens[index];
                // Removed before the callback runs, so a second call with the same index, or an
                // unknown index, does nothing.
                dicTweens.Remove(index);
                if (tweenInfo.onCompelteHandle != null)
                    tweenInfo.onCompelteHandle(tweenInfo.nArgs);
            }
        }

        /// <summary>
        /// æ»å¨å°æä¸ªä½ç½®
        /// </summary>
        /// <param name="target">ç®æ ç©ä½</param>
        /// <param name="position">ä½ç½®ä¸å¼</param>
        /// <param name="time">æ»å¨æ¶é´</param>
        /// <param name="onCompelteHandle">æ»å¨å®æååè°å½æ°</param>
        /// <param name="rArgs">åè°å½æ°åæ°åè¡¨</param>
        /// <returns>iTweenæ»å¨ç»IDï¼å½position=transformæ¶ï¼
        /// ç§»å¨ç»ææ¶ä½ç½®ä»ç¶ä¼åè·³å°ç®æ ä½ç½®çï¼ä½æåä¸å¯éè¿æ¯è¾ä¸¤ä¸ªID</returns>
        public static int MoveTo(GameObject target, Vector3 position, float time,
            System.Action<System.Object[]> onCompelteHandle, params System.Object[] rArgs)
        {
            //åé¨è½¬æ¢å®ç°
            Hashtable hash = iTween.Hash("position", position, "time", time);
            hash = iTween.CleanArgs(hash);
            // A Transform target is copied into plain vectors: its world position, Euler rotation
            // and local scale.
            if (hash.Contains("position") && hash["position"].GetType() == typeof(Transform))
            {
                Transform t = (Transform)hash["position"];
                hash["position"] = new Vector3(t.position.x, t.position.y, t.position.z);
                hash["rotation"] = new Vector3(t.eulerAngles.x, t.eulerAngles.y, t.eulerAngles.z);
                hash["scale"] = new Vector3(t.localScale.x, t.localScale.y, t.localScale.z);
            }
            hash["type"] = "move";
            hash["method"] = "to";

            iTween tween = iTween.Launch(target, hash);
            // Pre-increments past keys in use. The counter resets only when a taken key is above
            // 1000000, so the next try is then 1.
            while (dicTweens.ContainsKey(++nIndex))
            {
                if (nIndex > 1000000)
                    nIndex = 0;
            }
            tween.nIndex = nIndex;
            tween.onCompleteHandle = onComplete;
            dicTweens.Add(nIndex, new iTweenInfo()
            {
                nIndex = nIndex,
                nArgs = rArgs,
                onCompelteHandle = onCompelteHandle,
            });
            return nIndex;
        }
    };
};
