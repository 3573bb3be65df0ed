/*
 * Event argument types for handlers. The base type carries the event type and either a sender or a
 * GameObject. Subclasses add touch data, a key code, a socket id and error, or received network
 * data. TouchInfo is a value type holding one touch's position, finger id, touched object, object
 * position and movement.
 */
using UnityEngine;

namespace RalriVik
{
    public class TwEvtArgs
    {
        public object m_sender;
        public int m_evtType;
        public GameObject m_SefObj;

        /// <summary>
        /// Leaves m_SefObj null; a GameObject argument selects the other overload instead.
        /// </summary>
        public TwEvtArgs(object sender, int evtType = 0)
        {
            m_sender = sender;
            m_evtType = evtType;
        }

        /// <summary>
        /// Leaves m_sender null. Every subclass calls the object overload, so subclasses fill
        /// m_sender and never m_SefObj.
        /// </summary>
        public TwEvtArgs(GameObject obj, int evtType = 0)
        {
            m_SefObj = obj;
            m_evtType = evtType;
        }
    }

    public struct TouchInfo
    {
        public int nFingerId;
        public Vector3 position;
        public GameObject touchObj;
        public Vector3 touchObjPos;
        public Vector2 deltaPosition;

        /// <summary>
        /// The finger id is -1 when none is given; the touched object is null and both vectors are
        /// zero.
        /// </summary>
        public TouchInfo(Vector3 pos, int nId = -1)
        {             
            position = pos;
            touchObj = null;
            touchObjPos = Vector3.zero; 
            nFingerId = nId;
            deltaPosition = Vector2.zero;
        }

        /// <summary>
        /// The delta arrives as a Vector3 and loses z when stored as a Vector2: (3, 4, 5) is stored
        /// as (3, 4).
        /// </summary>
        public TouchInfo(Vector3 pos, Vector3 _deltaPosition, int nId = -1)
        {
            position = pos;
            touchObj = null;
            touchObjPos = Vector3.zero;
            nFingerId = nId;
            deltaPosition = _deltaPosition;
        }

        public TouchInfo(Vector3 pos, GameObject obj, Vector3 objPos, int nId = -1)
        {
            position = pos;
            touchObj = obj;
            touchObjPos = objPos;
            nFingerId = nId;
            deltaPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// 觸碰
    /// </summary>
    public class TwTouchEvtArgs : TwEvtArgs
    {
        public TouchInfo touchInfo;

        public TwTouchEvtArgs(object sender, int evtType, TouchInfo info) : base(sender, evtType)
        {
            touchInfo = info;
        }
    }

    /// <summary>
    /// 鍵盤
    /// </summary>
    public class TwKeyTouchEvtArg : TwEvtArgs
    {
        public KeyCode nKeyCode;

        public TwKeyTouchEvtArg(object sender, int evtType, KeyCode key) : base(sender, evtType)
        {
            nKeyCode = key;
        }
    }

    /// <summary>
    /// 網絡事件類
    /// </summary>
    public class TwNetEvtArgs : TwEvtArgs
    {
        public int nSockId;
        public int nError;

        /// <summary>
        /// nErr is 0 unless a value is given.
        /// </summary>
        public TwNetEvtArgs(object sender, int evtType, int nId, int nErr = 0) : base(sender, evtType)
        {
            nSockId = nId;
            nError = nErr;
        }
    }

    public class TwNetReadEvtArgs : TwEvtArgs
    {
        public TwNetData netData;

        public TwNetReadEvtArgs(object sender, int evtType, TwNetData data) : base(sender, evtType)
        {
            netData = data;
        }
    }  
}
