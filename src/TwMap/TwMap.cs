/*
 * Acts as the scene registry. It finds every camera, indexes each by name and picks the one tagged
 * MainCamera as main. It tracks live map objects by GameObject instance ID. New objects come from
 * a prefab: an instance is popped from the TwMapPool singleton when one is free, and instantiated
 * otherwise. DelMapObj reverses this, returning the object to the pool or destroying it.
 * InitNewScene must run after a scene loads, since cameras are only found then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TwMap
{
    public class TwMap
    {
        private Dictionary<string, MapCamera> dicMapCamera = new Dictionary<string, MapCamera>();
        private Dictionary<int, MapObj> dicMapObj = new Dictionary<int, MapObj>();
        private Dictionary<string, MapObj> strDicMapObj = new Dictionary<string, MapObj>();
        private MapCamera m_CurrentMain = null;
        private static int MIN_DEPTH = -9999;

        public void InitNewScene()
        {
            this.SettingMapCamera (); 
        }

        public void ResetAll()
        {
            // Destroys only registered objects; pooled ones stay in TwMapPool. Cameras are
            // forgotten as well, so GetCamera returns null until InitNewScene runs again.
            foreach (KeyValuePair<int, MapObj> pair in this.dicMapObj)
            {
                pair.Value.Destory();
            }
            this.dicMapObj.Clear();
            this.strDicMapObj.Clear();
            this.dicMapCamera.Clear();
        }

        public static void SetPoolClearTime(int sc)
        {
            // Seconds between pool sweeps of unused instances.
            RalriVik.Singleton<TwMapPool>.Instance.CHECK_TIME = sc; 
        }

        // Camera
        private void SettingMapCamera()
        {
            this.dicMapCamera.Clear();
            this.m_CurrentMain = null;

            UnityEngine.Object[] allCam = UnityEngine.Object.FindObjectsOfType (typeof(Camera));
            foreach (UnityEngine.Object obj in allCam)
            {
                Camera cam = (Camera)obj;
                MapCamera mapCam = new MapCamera(cam);
                // Cameras sharing a name replace one another, and the last one found wins.
                if( dicMapCamera.ContainsKey(cam.transform.name) )
                {
                    dicMapCamera[cam.transform.name] = mapCam;
                }
                else
                {
                    dicMapCamera.Add(cam.transform.name, mapCam);
                }

                // If several cameras carry the main tag, the last one found becomes main; if none
                // do, GetMainCamera returns null.
                if( cam.CompareTag(TwMapTag.m_sMainCamera) )
                {
                    this.m_CurrentMain = mapCam;
                    continue;
                }
            }
        }

        public MapCamera GetMainCamera()
        {
            return this.m_CurrentMain;
        }

        public MapCamera GetCamera (string strName)
        {
            if (dicMapCamera.ContainsKey(strName))
            {
                return dicMapCamera[strName];
            }
            return null;
        }

        //------------CreateObj

        public MapObj AddPrefabObj(GameObject prefab, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL, GameObject parent = null)
        {
            return AddPrefabObj(prefab, Vector3.zero, Vector3.one, Vector3.zero, type, parent);
        }

        public MapObj AddPrefabObj(GameObject prefab, Vector3 position, Vector3 scale, Vector3 rotation, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL, GameObject parent = null)
        {
            if( prefab == null )
                return null;

            // The pool key is prefab.GetHashCode(), the same value stored as m_nHashCode below, so
            // instances return to the right bucket.
            MapObj mapObj = RalriVik.Singleton<TwMapPool>.Instance.PopMapObj (prefab);
            if( mapObj == null || mapObj.m_Keep )
            {
                // A kept instance is reset, registered and at once deleted back into the pool, so
                // it stays pooled and a fresh copy is made instead.
                if( mapObj != null && mapObj.m_Keep )
                {
                    mapObj.ResetAll();
                    mapObj.SetPosition(position);
                    mapObj.SetScale(scale);
                    mapObj.SetRotation(rotation);
                    this.AddMapObj(mapObj);
                    this.DelMapObj(mapObj.m_nId);
                }

                // Returns null if instantiation fails.
                GameObject bodyObj = UnityEngine.Object.Instantiate (prefab, position, Quaternion.Euler(rotation)) as GameObject;
                if( bodyObj )
                {
                    bodyObj.transform.localScale = scale;
                    return this.AddMapObj(bodyObj, prefab.GetHashCode(), type, parent);
                }
                return null;
            }

            // Reused instances keep the wrapper type they were created with; the type argument is
            // not applied here.
            mapObj.ResetAll();
            mapObj.SetPosition(position);
            mapObj.SetScale(scale);
            mapObj.SetRotation(rotation);
            return this.AddMapObj(mapObj, parent);
        }

        public MapObj AddMapObj(GameObject go, int hashCode, MAPOBJ_TYPE type = MAPOBJ_TYPE.NORMAL, GameObject parent = null)
        {
            MapObj mapObj = null;
            switch (type)
            {
            // AVATER and DROP get their subclasses; every other type gets a plain MapObj.
            case MAPOBJ_TYPE.AVATER:
                mapObj = new MapAvater(go, hashCode);
                break;

            case MAPOBJ_TYPE.DROP:
                mapObj = new MapDrop(go, hashCode);
                break;

            default:
                mapObj = new MapObj(go, hashCode);
                break;
            }

            if( mapObj == null )
                return null;


            return this.AddMapObj(mapObj, parent);
        }

        private MapObj AddMapObj(MapObj mapObj, GameObject parent = null)
        {
            // A pooled instance was made inactive and was taken out from under the pool root by
            // ResetAll, so it is activated here.
            mapObj.m_self.SetActive(true);
            if( parent )
            {
                mapObj.SetParent (parent);
            }

            // Dictionary.Add throws if this instance ID is already registered.
            this.dicMapObj.Add (mapObj.m_nId, mapObj);
            return mapObj;
        }

        public MapObj GetMapObj(int nObjId)
        {
            if (this.dicMapObj.ContainsKey(nObjId))
            {
                return this.dicMapObj[nObjId];
            }
            return null;
        }

        public bool DelMapObj(int nObjId, bool bClear = false)
        {
            if (!dicMapObj.ContainsKey(nObjId))
            {
                return false;
            }
            MapObj mapObj = this.dicMapObj[nObjId];
            // Resets before pooling so the next user starts at the origin with unit scale.
            mapObj.ResetAll();
            this.dicMapObj.Remove(nObjId);

            // By default the object goes back to the pool, which destroys it if that bucket is
            // full; bClear destroys it at once.
            if( bClear == false )
            {
                RalriVik.Singleton<TwMapPool>.Instance.PushMapObj(mapObj);
            }
            else
            {
                mapObj.Destory();
            }
            
            return true;
        }
    }
}
