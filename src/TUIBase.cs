/*
 * Base for UI components. It caches its transform and game object in Awake and looks up direct or
 * path children through them, so Awake must run before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUIBase : MonoBehaviour
{
    public Transform trans { get { return m_trans; } }
    public GameObject gameObj { get { return m_gameObj; } }

    private Transform m_trans;
    private GameObject m_gameObj;

    private List<TUIPanel> m_listPnl = new List<TUIPanel>();

    protected void Awake()
    {
        m_trans = transform;
        m_gameObj = gameObject;
    }

    /// <summary>
    /// 直接子节点
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public GameObject GetChildByName(string name)
    {
        Transform child = m_trans.FindChild(name);
        return child != null ? child.gameObject : null;
    }

    /// <summary>
    /// 寻找相对路径,如"a/b"
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public GameObject GetChildByPath(string path)
    {
        // Unlike GetChildByName, a missing path throws here, because FindChild's result is
        // dereferenced directly; GetPanelByName behaves the same way.
        return m_trans.FindChild(path).gameObject;
    }

    public TUIPanel GetPanelByName(string strPnl)
    {
        return m_trans.FindChild(strPnl).GetComponent<TUIPanel>();
    }

    public void AddPanelByName(string strName)
    {
        GameObject obj = GetChildByName(strName);
        if (obj == null)
        {
            Debuger.LogError("can't find " + strName + " Child ");
            return;
        }
        // A child without a TUIPanel still adds an entry, holding a null component.
        TUIPanel pnl = obj.GetComponent<TUIPanel>();
        m_listPnl.Add(pnl);
    }
}
