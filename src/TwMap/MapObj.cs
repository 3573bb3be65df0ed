/*
 * Wraps one scene GameObject together with its instance ID and a pool key, and gives virtual
 * setters for its transform and parent that subclasses may override. The finalizer destroys the
 * GameObject if it still exists when the wrapper is collected.
 */
using UnityEngine;

namespace TwMap
{
    public class MapObj
    {
        public bool m_Keep = false;
        public GameObject m_self;
        /// <summary>
        /// Unity instance ID, which TwMap uses as the registry key.
        /// </summary>
        public int m_nId;
        /// <summary>
        /// Hash of the source prefab; TwMapPool groups instances by this value.
        /// </summary>
        public int m_nHashCode = 0;

        public MapObj(GameObject obj, int nHashCode)
        {
            m_Keep    = false;
            m_nId     = obj.GetInstanceID();
            m_self    = obj;
            m_nHashCode = nHashCode;
        }

        ~MapObj()
        {
            Destory();
        }

        public virtual MAPOBJ_TYPE GetObjType()
        {
            return MAPOBJ_TYPE.NORMAL;
        }

        public virtual void ResetAll()
        {
            // Detaches first so the zeroed position and rotation are in world space.
            this.SetParent(null);
            this.m_self.transform.position = Vector3.zero;
            this.m_self.transform.localScale = Vector3.one;
            this.m_self.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        public virtual void SetPosition(Vector3 pos)
        {
            this.m_self.transform.position = pos;
        }

        public virtual void SetScale(Vector3 scale)
        {
            this.m_self.transform.localScale = scale;
        }

        public virtual void SetRotation(Vector3 rotation)
        {
            this.m_self.transform.rotation = Quaternion.Euler(rotation);
        }

        public virtual void SetParent(GameObject parent)
        {
            if (parent == null)
            {
                this.m_self.transform.parent = null;
            }
            else
            {
                this.m_self.transform.parent = parent.transform;
            }
        }

        public virtual void Destory()
        {
            // Unity's bool check is false for an already destroyed object, so a second call does
            // nothing.
            if (this.m_self)
                UnityEngine.Object.Destroy(this.m_self);
        }
    }
}
