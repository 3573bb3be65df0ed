/*
 * Scrolls the main texture left at m_Speed per second and resets the offset to zero once it
 * reaches m_MaxTime (for example -3).
 */
using UnityEngine;

public class UVAnim : MonoBehaviour {
    public MeshRenderer m_MeshRenderer;
    public float m_Speed = 1f;
    public int m_MaxTime = -3;
    private Vector2 offset = Vector2.zero;
    void Update() {
        offset.x -= Time.deltaTime * m_Speed;
        if (offset.x <= m_MaxTime) {
            offset.x = 0f;
        }
        m_MeshRenderer.material.SetTextureOffset("_MainTex", offset);
    }
}
