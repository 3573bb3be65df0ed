/*
 * Keeps inactive instances of prefabs for reuse. They are grouped in lists keyed by the prefab's
 * hash code and parented under one inactive "Map Pool" object that survives scene loads. TwMap
 * pushes objects in when it deletes them and pops the newest one when it creates an object. Update
 * must be called every frame: it runs queued preloads one entry at a time in a coroutine, and
 * every CHECK_TIME seconds it destroys the pooled instances not marked m_Keep. Init should run
 * first so the pool root exists before anything is pushed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TwMap
{
    class TwMapPool : RalriVik.Singleton<TwMapPool>
    {
        private GameObject  m_PoolMgr;
        /// <summary>
        /// Sweeps run only while this is above zero; SetReleaseTime refuses zero or less.
        /// </summary>
        private int         m_nReleaseTimes = RELEASE_TIMES;
        private DateTime    m_tLastTime;
        /// <summary>
        /// Sweep interval in seconds, set through TwMap.SetPoolClearTime.
        /// </summary>
        public  int         CHECK_TIME = 30;
        private bool        m_bPreLoad = false;
        /// <summary>
        /// Every key maps to a non-empty list, because a key is removed as soon as its list
        /// empties; PopMapObj relies on this.
        /// </summary>
        private Dictionary<int, List<MapObj>>    dicPoolObj = new Dictionary<int, List<MapObj>>();
        private Dictionary<int, int>             dicBalance = new Dictionary<int, int>();
        private Queue<PreLoadInfo>                quePreInfo = new Queue<PreLoadInfo>();

        private struct PreLoadInfo
        {
            public GameObject           prefab;
            public int                  count;
            public MAPOBJ_TYPE          type;

            public PreLoadInfo(GameObject obj, int cnt, MAPOBJ_TYPE objType)
            {
                prefab = obj;
                count = cnt;
                type = objType;
            }
        }

        private static int  RELEASE_TIMES = 1;
        private static string MAP_POOL = "Map Pool";
        /// <summary>
        /// Cap per prefab key: an object pushed beyond it is destroyed, and preload counts are
        /// clamped to it.
        /// </summary>
        private static int MAX_POOL_OBJ = 500;

        public void Init()
        {
            SetReleaseTime(RELEASE_TIMES);
            ResetPool();
        }

        public void ResetPool()
        {
            if( m_PoolMgr )
            {
                UnityEngine.Object.DestroyImmediate(m_PoolMgr);
            }
            dicPoolObj.Clear();
            dicBalance.Clear();
            CheckNodeMgr();
        }

        public void Update()
        {
            CheckPreLoadProcess();
            if( m_nReleaseTimes <= 0 )
                return;

            DateTime now = DateTime.Now;
            if( dicPoolObj.Count > 0 )
            {
                // Uses whole seconds, truncated: with CHECK_TIME 30, 29.9 s elapsed gives 29 and
                // waits, while 30.2 s sweeps.
                int offset = (int)(now - m_tLastTime).TotalSeconds;
                if( offset >= CHECK_TIME )
                {
                    m_tLastTime = now;
                    // Keys are copied first because DelMapObjArray removes entries during the
                    // loop.
                    List<int> key_list = new List<int>(dicPoolObj.Keys);
                    for( int i = 0; i < key_list.Count; ++i )
                    {
                        int nHash = key_list[i];
                        if( dicPoolObj.ContainsKey(nHash) )
                        {
                            this.DelMapObjArray(nHash);
                            continue;
                        }
                        this.DelBalanceTimes(nHash);
                    }
                }
            }
            else
            {
                // While the pool is empty the timer keeps restarting, so the first sweep comes
                // CHECK_TIME seconds after objects start being pooled.
                m_tLastTime = now;
            }
        }

        public void SetReleaseTime(int nTime)
        {
            if( nTime <= 0)
            {
                RalriVik.TwLog.w("Can't Setting ReleaseTimes <= 0");
                return;
            }

            m_nReleaseTimes = nTime;
            // Restarting the clock delays the next sweep by a full interval.
            m_tLastTime = DateTime.Now;
        }

        #region 平衡
        private void AddBalanceTimes(int nHash)
        {
            if( dicBalance.ContainsKey(nHash) )
            {
                // Counts up to RELEASE_TIMES at most. Nothing else reads the count.
                dicBalance[nHash] = ++dicBalance[nHash] > RELEASE_TIMES ? RELEASE_TIMES : dicBalance[nHash];
                return;
            }
            dicBalance.Add(nHash, m_nReleaseTimes);
            return;
        }

        private void DelBalanceTimes(int nHash)
        {
            if (dicBalance.ContainsKey(nHash))
            {
                dicBalance.Remove(nHash);
            }
        }
        #endregion

        #region 注册存放Node节点
        internal void CheckNodeMgr()
        {
            if( m_PoolMgr == null )
            {
                // The root is inactive, so everything under it is inactive in the hierarchy.
                // DontDestroyOnLoad keeps the pooled objects across scene changes.
                m_PoolMgr = new GameObject(MAP_POOL);
                UnityEngine.Object.DontDestroyOnLoad(m_PoolMgr);
                m_PoolMgr.SetActive(false);
            }
        }

        internal void PushMapObj(MapObj obj)
        {
            int nHash = obj.m_nHashCode;
            if (!dicPoolObj.ContainsKey(nHash))
            {
                dicPoolObj.Add(nHash, new List<MapObj>());
            }

            // With 500 already pooled, the extra object is destroyed instead of stored.
            if( dicPoolObj[nHash].Count >= MAX_POOL_OBJ)
            {
                obj.Destory();
                return;
            }

            if( obj != null)
            {
                obj.SetParent(m_PoolMgr);
            }

            this.AddBalanceTimes(nHash);
            dicPoolObj[nHash].Add(obj);
        }

        internal MapObj PopMapObj( GameObject prefab )
        {
            return PopMapObj(prefab.GetHashCode());
        }

        internal MapObj PopMapObj( int nHash )
        {
            if( !dicPoolObj.ContainsKey(nHash) )
            {
                return null;
            }
            List<MapObj> list = dicPoolObj[nHash];
            // Takes the last one pushed, so the pool is last-in first-out; the object is still
            // parented under the pool root.
            int nIndex = list.Count - 1;
            MapObj obj = list[nIndex];
            list.RemoveAt(nIndex);
            // Drops the key when its list empties, which keeps every stored list non-empty for the
            // next pop.
            if( list.Count <= 0)
            {
                dicPoolObj.Remove(nHash);
                this.DelBalanceTimes(nHash);
            }else
            {
                this.AddBalanceTimes(nHash);
            }
            return obj;
        }

        internal void DelMapObj(MapObj obj )
        {
            int nHash = obj.m_nHashCode;
            if( dicPoolObj.ContainsKey(nHash) && dicPoolObj[nHash].Remove(obj) && dicPoolObj[nHash].Count <= 0 )
            {
                dicPoolObj.Remove(nHash);
                this.DelBalanceTimes(nHash);
            }
            // The object is destroyed whether or not it was found in the pool.
            obj.Destory();
        }

        internal void DelMapObjArray(int nHash)
        {
            if( !dicPoolObj.ContainsKey(nHash) )
            {
                return;
            }

            List<MapObj> list = dicPoolObj[nHash];
            for( int i = 0; i < list.Count; ++i )
            {
                MapObj obj = list[i];
                // Objects marked m_Keep survive every sweep.
                if( !obj.m_Keep )
                {
                    obj.Destory();
                    list.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into slot i is
                    // checked: removing a from [a,b,c] moves b to index 0, and i goes to -1 and
                    // then back to 0.
                    --i;
                }
            }

            if( list.Count == 0 )
            {
                dicPoolObj.Remove(nHash);
                this.DelBalanceTimes(nHash);
            }
        }

        internal bool CheckMapObj(GameObject prefab)
        {
            int nHash = prefab.GetHashCode();
            if( this.dicPoolObj.ContainsKey(nHash))
            {
                return true;
            }

            return false;
        }

        internal void PreInitMapObj(GameObject prefab, int count, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL)
        {
            if (prefab != null && count > 0)
            {
                // Null prefabs and counts of zero or less are ignored; larger counts are clamped,
                // so 800 becomes 500.
                count = count > MAX_POOL_OBJ ? MAX_POOL_OBJ : count;
                quePreInfo.Enqueue(new PreLoadInfo(prefab, count, type));
            }
        }

        private void CheckPreLoadProcess()
        {
            // m_bPreLoad lets only one preload coroutine run at a time; the next queued entry
            // starts on a later Update after the flag clears.
            if (m_bPreLoad == false && quePreInfo.Count > 0 )
            {
                m_bPreLoad = true;
                RalriVik.ITwCoroutine.RunCouroutine(StartPreLoad());
            }
        }

        private IEnumerator StartPreLoad()
        {
            // Each coroutine handles exactly one queued entry.
            PreLoadInfo info = quePreInfo.Dequeue();
            for (int i = 0; i < info.count; ++i)
            {
                GameObject bodyObj = UnityEngine.Object.Instantiate(info.prefab);
                if (bodyObj)
                {
                    MapObj mapObj = null;
                    // Only AVATER gets a subclass here; DROP and other types are pooled as plain
                    // MapObj.
                    switch (info.type)
                    {
                        case MAPOBJ_TYPE.AVATER:
                            mapObj = new MapAvater(bodyObj, info.prefab.GetHashCode());
                            break;
                        default:
                            mapObj = new MapObj(bodyObj, info.prefab.GetHashCode());
                            break;
                    }
                    this.PushMapObj(mapObj);
                    // Yields after each instance to spread the instantiation cost over several
                    // steps.
                    yield return mapObj;
                }
            }

            m_bPreLoad = false;
            // The completion event fires only when the queue is empty, so back-to-back
            // PreInitMapObj calls produce one event after the last entry is done.
            if ( quePreInfo.Count <= 0 )
            {
                this.OnPreInitOver();
            }

            yield break;
        }

        private void OnPreInitOver()
        {
            FireEvent((int)ITwMapPool.EVENT_TYPE.PRELOAD_COMPLETE, new RalriVik.TwEvtArgs(this, (int)ITwMapPool.EVENT_TYPE.PRELOAD_COMPLETE), true);
        }

        #endregion


    }
}
