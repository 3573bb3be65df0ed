using UnityEngine;

namespace ScriptBase
{
    public static class MainClass
    {
        public static int Inits, Updates, Closes;

        public static void Initialization() { Inits++; }

        public static void Update() { Updates++; }

        public static void Close() { Closes++; }
    }

    /// <summary>
    /// A list item written in script: TwUI's cross-binds call it by method name.
    /// </summary>
    public class ListItem
    {
        public static string Calls = "";

        public void InitListItem() { Calls += "Init;"; }

        public void Refresh(int index, object[] objs) { Calls += "Refresh " + index + " " + objs.Length + ";"; }

        public void SetItemPanel(string name, GameObject go) { Calls += "Panel " + name + " " + go.name + ";"; }
    }
}

namespace NoClose
{
    /// <summary>
    /// A module without Close, installed from a copy of this assembly named NoClose.
    /// </summary>
    public static class MainClass
    {
        public static void Initialization() { }
    }
}
