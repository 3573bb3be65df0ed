/*
 * Treats a dropped item's GameObject as a DROP map object, keeping its Model and adding a
 * TriggerBox whose enter callback callers can set.
 */
using System;

namespace TwMap
{
    public class MapDrop : MapObj
    {
        private Model m_Model;
        private TriggerBox m_TriggerBox;

        public MapDrop(UnityEngine.GameObject obj, int nHashCode)
            : base(
                  obj: obj,
                  nHashCode: nHashCode)
        {
            m_Model = obj.GetComponent<Model>();
            m_TriggerBox = obj.AddComponent<TriggerBox>();
        }

        public override MAPOBJ_TYPE GetObjType()
        {
            return MAPOBJ_TYPE.DROP;
        }

        public void SetTriggerEnter(Action<UnityEngine.GameObject, UnityEngine.GameObject> callback, string triggerTag = "")
        {
            if (m_TriggerBox != null)
            {
                // Forwards the callback and the tag filter to the box added in the constructor.
                m_TriggerBox.SetTriggerEnter(callback, triggerTag);
            }
        }
    }
}
