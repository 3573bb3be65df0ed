/*
 * Loads a prefab by name, instantiates it and mounts it under pos with identity local transform,
 * moving its hierarchy to the "UI" layer. Without pos nothing is loaded and null is returned.
 */
using UnityEngine;

public class TUITransform : MonoBehaviour 
{
    public Transform pos;

    public GameObject CreateObj(string name)
    {
        if (pos != null)
        {
            GameObject prefab = RalriVik.ITwLoader.LoadAsset("prefab", name) as GameObject;
            GameObject obj = GameObject.Instantiate(prefab);
            SetRoleUIPos(obj);
            return obj;
        }
        return null;
    }

    public void SetRoleUIPos(GameObject obj)
    {
        if (pos != null && obj != null)
        {
            obj.transform.parent = pos;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;

            // Covers obj and its active descendants, since inactive ones are skipped by default.
            Transform[] effects = obj.GetComponentsInChildren<Transform>();
            foreach (Transform t in effects)
            {
                t.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }
    }
}
