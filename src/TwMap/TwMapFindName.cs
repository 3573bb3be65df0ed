/*
 * Names of child objects looked up in scenes: the blood, born and end points.
 */
namespace TwMap
{
    public static class TwMapFindName
    {
        public static readonly string m_sBloodPoint = "BloodPoint";
        public static readonly string m_sBornPoint = "BornPoint";
        public static readonly string m_sEndPoint = "EndPoint";
    }
}
