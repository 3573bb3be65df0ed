/*
 * Queues and animates stacked text messages per integer group. NewMessage parks a hidden object in
 * its group's pending list. Each frame, Update moves visible messages up toward their targets and
 * drops each whose lifetime ended, calling its handler. It then releases at most one pending
 * message per group, no sooner than fShowInvertal seconds after the last. Each release restacks
 * the group so the newest message sits at its own offset with older ones above it. The singleton
 * lives on the main camera's object, or on a new object when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MsgListFade : MonoBehaviour
{
    #region 单例
    private static MsgListFade _instance = null;
    /// <summary>
    /// Snapshot of group keys that Update walks; rebuilt whenever a group is added.
    /// </summary>
    List<int> listIndex = new List<int>();
    /// <summary>
    /// Messages currently visible, per group.
    /// </summary>
    Dictionary<int, List<CMessageInfo>> dicMsgs = new Dictionary<int, List<CMessageInfo>>();
    /// <summary>
    /// Messages waiting for release, per group.
    /// </summary>
    Dictionary<int, List<CMessageInfo>> dicBeShows = new Dictionary<int, List<CMessageInfo>>();
    /// <summary>
    /// Time of each group's last release, used to throttle the next one.
    /// </summary>
    Dictionary<int, DateTime> dicBeShowsTime = new Dictionary<int, DateTime>();
    public float fSpeed = 1f;
    /// <summary>
    /// Seconds between releases within one group; at 0.1, five messages queued together come out
    /// one by one, no closer than 0.1 s apart.
    /// </summary>
    public float fShowInvertal = 0.1f;

    public static MsgListFade Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = Camera.main == null || Camera.main.gameObject == null ? new GameObject("temp") : Camera.main.gameObject;
                _instance = go.GetComponent<MsgListFade>();
                _instance = _instance == null ? go.AddComponent<MsgListFade>() : _instance;

            }
            return _instance;
        }
    }
    #endregion

    /// <param name="index">将提示集合</param>
    /// <param name="height">动画高度</param>
    public void NewMessage(int index, GameObject obj, int x = 0, int y = 0, int height = 30, 
        float time = 1.5f, float fadeTime=1f, float speed = 200, Action destroyHandle = null)
    {
        obj.transform.localPosition = new Vector3(x, y, obj.transform.localPosition.z);
        // Stays hidden until toAddMessage releases it.
        obj.gameObject.SetActive(false);
        CMessageInfo info = new CMessageInfo
        {
            fX = x,
            fY = y,
            mObj = obj,
            v2ToPos = Vector2.zero,
            fDestroyTime = time,
            fHeight = height,
            fSpeed = speed,
            fFadeTime = fadeTime,
            destroyHandle = destroyHandle,
            iIndex = index
        };
        // A group's first message creates its pending list, visible list and release time
        // together, which Update and toAddMessage then read without checks.
        if (!dicBeShows.ContainsKey(index))
        {
            dicBeShows.Add(index, new List<CMessageInfo>());
            dicMsgs.Add(info.iIndex, new List<CMessageInfo>());
            // The group's clock starts now, so even its first message waits fShowInvertal.
            dicBeShowsTime.Add(index, DateTime.Now);
            listIndex = dicBeShows.Keys.ToList();
        }
        dicBeShows[index].Add(info);
    }

    private bool toAddMessage(int index)
    {
        List<CMessageInfo> msgList = dicBeShows[index];
        DateTime time = dicBeShowsTime[index];
        if (msgList.Count == 0 || (DateTime.Now - time).TotalSeconds < fShowInvertal)
        {
            return false;
        }
        CMessageInfo info = msgList[0];
        dicBeShowsTime[index] = DateTime.Now;
        List<CMessageInfo> lstMgsItem = dicMsgs[info.iIndex];
        lstMgsItem.Add(info);
        info.mObj.SetActive(true);
        // The fade ends exactly at the lifetime: with time 3 and fadeTime 1, the alpha tween waits
        // 2 s, then goes from 1 to 0 over 1 s. A fadeTime of 0 adds no fade.
        if (info.fFadeTime != 0)
        {
            TweenAlpha tAlpha = info.mObj.GetComponent<TweenAlpha>();
            if (tAlpha == null)
            {
                tAlpha = info.mObj.AddComponent<TweenAlpha>();
            }
            tAlpha.duration = info.fFadeTime;
            tAlpha.delay = info.fDestroyTime - info.fFadeTime;
            tAlpha.from = 1;
            tAlpha.to = 0;
        }

        // Restacking runs after the message joins the visible list, so it takes the lowest slot.
        onResetPosition(info.iIndex);
        msgList.RemoveAt(0);
        return true;
    }

    void onResetPosition(int index)
    {
        List<CMessageInfo> msgList = dicMsgs[index];

        float x = 0;
        float y = 0;
        // Walks newest to oldest: with three messages of height 30, targets are fY, fY+30 and
        // fY+60 from newest to oldest; x gains no offset.
        for (int i = msgList.Count - 1; i >= 0; i--)
        {
            CMessageInfo info = msgList[i];
            info.v2ToPos = new Vector2(info.fX + x, info.fY + y);
            y += info.fHeight;
        }
    }

    public void Update()
    {
        for (int i = 0; i < listIndex.Count; i++)
        {
            int index = listIndex[i];
            List<CMessageInfo> lstMgsItem = dicMsgs[index];
            for (int j = 0; j < lstMgsItem.Count; j++)
            {
                CMessageInfo info = lstMgsItem[j];
                // fTime counts only from release, because pending messages are not in this list.
                info.fTime += Time.deltaTime;
                if (info.mObj)
                {
                    Vector3 posi = info.mObj.transform.localPosition;
                    if (Vector2.Distance(posi, info.v2ToPos) != 0)
                    {
                        float x1 = posi.x;
                        float y1 = posi.y + info.fSpeed * Time.deltaTime;
                        // Motion is upward only, at fSpeed units per second; the clamp stops at
                        // the target, and an object already above its target snaps down to it.
                        if (y1 > info.v2ToPos.y)
                        {
                            y1 = info.v2ToPos.y;
                        }
                        info.mObj.transform.localPosition = new Vector3(x1, y1, posi.z);
                    }
                }

                if (info.fTime >= info.fDestroyTime || !info.mObj)
                {
                    if (info.destroyHandle != null)
                    {
                        info.destroyHandle();
                    }
                    lstMgsItem.Remove(info);
                    // Compensates for the removal so the item that moved into slot j is not
                    // skipped.
                    j--;
                }
            }
            // Runs after the visible list is pruned, so the new message is stacked against the
            // survivors.
            toAddMessage(index);
        }
    }

    /// <summary>
    /// 消息数据类
    /// </summary>
    public class CMessageInfo
    {
        public GameObject mObj;
        public Vector2 v2ToPos;
        public float fTime;
        public float fDestroyTime;
        public float fLateTime;
        public float fHeight;
        public float fX;
        public float fY;
        public float fSpeed;
        public float fFadeTime;
        public float fFadeTimeStar;
        public Action destroyHandle;
        public int iIndex { get; set; }
    }
}
