/*
 * Unity layer names as constants, for calls such as MapCamera.AddCullingMask that resolve names
 * through LayerMask.NameToLayer.
 */
namespace TwMap
{
    public static class TwMapLayer
    {
        public static readonly string m_sObstacles = "Obstacles";
        public static readonly string m_sUI = "UI";
        public static readonly string m_sTerrain = "Terrain";
        public static readonly string m_sMonster = "Monster";
        public static readonly string m_sHero = "Hero";
        public static readonly string m_sUI3D = "UI3D";
    }
}
