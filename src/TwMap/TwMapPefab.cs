/*
 * Names of the UI prefabs for the hero and monster blood bars and the boss HP bar.
 */
namespace TwMap
{
    public static class TwMapPefab
    {
        public static readonly string m_sUIBlood_Hero = "UIBlood_Hero";
        public static readonly string m_sUIBlood_Monster = "UIBlood_Monster";
        public static readonly string m_sUIBossHP = "UIBossHP";
    }
}
