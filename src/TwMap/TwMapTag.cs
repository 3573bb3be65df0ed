/*
 * Unity tag names as constants; TwMap checks cameras against MainCamera to choose the main one.
 */
namespace TwMap
{
    public static class TwMapTag
    {
        public static readonly string m_sMainCamera = "MainCamera";
        public static readonly string m_sPlayer = "Player";
        public static readonly string m_sMonster = "Monster";
        public static readonly string m_sDrop = "Drop";
    }
}
