/*
 * Asset bundle names as read-only constants, so every caller spells the same name when loading
 * animations, atlases, prefabs, scenes, scene configs, UI and paths.
 */
namespace TwMap
{
    public static class TwMapAssetBundleTag
    {
        public static readonly string m_sAnimation = "animation";
        public static readonly string m_sAnimationconrol = "animationconrol";
        public static readonly string m_sAtlas = "atlas";
        public static readonly string m_sItweenpath = "itweenpath";
        public static readonly string m_sOrcprefab = "orcprefab";
        public static readonly string m_sPlayerprefab = "playerprefab";
        public static readonly string m_sPrefab = "prefab";
        public static readonly string m_sScene = "scene";
        public static readonly string m_sSceneconf = "sceneconf";
        public static readonly string m_sUI = "ui";
    }
}
