/*
 * Shows one group of child objects by key and hides the rest, and scales the object uniformly
 * through a transform cached in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetShowObj : MonoBehaviour {
    public List<InfoCls> m_InfoLists;

    private Transform m_Trans;

    private void Awake() {
        m_Trans = transform;
    }

    public void SetWingEffectStageShow(int id = 1)
    {
        for (int i = 0; i < m_InfoLists.Count; i++)
        {
            // Order matters: an entry keyed 1 hides every group, including ones shown earlier in
            // the loop. E.g. entries [1, 2, 3] with id 2 show group 2, while entries [2, 1] with
            // id 2 show nothing.
            if (m_InfoLists[i].key == 1 )
            {
                ClearAll();
            }
            else if (m_InfoLists[i].key == id)
            {
                if (m_InfoLists[i].m_Value.Count <= 0) continue;
                for (int j = 0; j < m_InfoLists[i].m_Value.Count; j++)
                {
                    m_InfoLists[i].m_Value[j].SetActive(true);
                }
            }
            else
            {
                if (m_InfoLists[i].m_Value.Count <= 0) continue;
                for (int j = 0; j < m_InfoLists[i].m_Value.Count; j++)
                {
                    m_InfoLists[i].m_Value[j].SetActive(false);
                }
            }
        }
    }

    private void ClearAll()
    {
        for (int i = 0; i < m_InfoLists.Count; i++)
        {
            if (m_InfoLists[i].m_Value.Count <= 0) continue;
            for (int j = 0; j < m_InfoLists[i].m_Value.Count; j++)
            {
                m_InfoLists[i].m_Value[j].SetActive(false);
            }
        }
    }

    public void SetScale(float scale)
    {
        // Needs Awake to have run, since m_Trans is set there.
        m_Trans.localScale = new Vector3(scale, scale, scale); 
    }

    [System.Serializable]
    public class InfoCls
    {
        public int key;
        public List<GameObject> m_Value;
    }
}
