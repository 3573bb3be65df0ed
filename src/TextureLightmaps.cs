/*
 * Holds an inspector-assigned array of lightmap textures and has no behaviour.
 */
using UnityEngine;

public class TextureLightmaps : MonoBehaviour {

	[SerializeField]
	UnityEngine.Texture2D[] m_Lightmaps;

}
