/*
 * ScriptableObject holding named lists of Vector3 values; nothing here keeps the keys unique.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwToolsData : ScriptableObject
{
    [System.Serializable]
    public class Vector3Item
    {
        public string Key;
        public List<Vector3> Values = new List<Vector3>();
    }

    public List<Vector3Item> Vector3Items = new List<Vector3Item>();
}
