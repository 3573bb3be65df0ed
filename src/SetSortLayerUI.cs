/*
 * Applies one sorting order to a set of renderers, keeping each renderer's original order as an
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetSortLayerUI : MonoBehaviour
{
	public int m_SortingOrder;
	public Renderer[] m_Renderer;

	public List<int> m_BaseOrder = new List<int> ();

	void Awake(){
		// Renderers assigned in the inspector take priority; otherwise every Renderer on this
		// object and its children is used.
		if (m_Renderer == null || m_Renderer.Length == 0) {
			Renderer[] objs = GetComponentsInChildren<Renderer> ();
			if (objs != null && objs.Length > 0) {
				m_Renderer = objs;
			}
		}
	}

	public void SetSortingOrder (int sortingOrder)
	{
		if (m_Renderer != null && m_Renderer.Length > 0) {
			m_SortingOrder = sortingOrder;
			for (int i = 0; i < m_Renderer.Length; i++) {
				if (!m_Renderer [i]) {
					// Keeps the place so each base stays at its renderer's index.
					if (m_BaseOrder.Count <= i) {
						m_BaseOrder.Add (0);
					}
					continue;
				}
				// The base is recorded only on the first call, so a renderer starting at 2 gets 12
				// for SetSortingOrder(10) and 22 for a later call with 20.
				if (m_BaseOrder.Count <= i) {
					m_BaseOrder.Add (m_Renderer [i].sortingOrder);
				}
				m_Renderer [i].sortingOrder = sortingOrder + (m_BaseOrder.Count > i ? m_BaseOrder [i] : 0);
			}
		}
	}
}
