/*
 * Asset list stored as a ScriptableObject: named paths grouped under an AssetBundleTag in
 * Classify, plus ungrouped items in UnClassify.
 */
using UnityEngine;
using System.Collections.Generic;


public class TwAssetData : ScriptableObject
{
    [System.Serializable]
    public class SubFloder
    {
        public string AssetBundleTag;
        public List<Item> ItemList;
    }


    [System.Serializable]
    public class Item
    {
        public string Name;
        public string Path;
    }


    public List<SubFloder> Classify;
    public List<Item> UnClassify;
}
