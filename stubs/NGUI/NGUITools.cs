// Stand-in for NGUI (the UI plug-in): NGUITools and NGUIMath, the helpers the game calls.
// Plain behaviour, no rendering.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Adds an empty child GameObject under parent.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(go, parent);
        return go;
    }

    /// <summary>Copies prefab under parent with a reset local transform and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(go, parent);
        return go;
    }

    static void Attach(GameObject go, GameObject parent)
    {
        if (go == null || parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>Destroys a GameObject (a Transform stands for its GameObject) after taking it out of its parent.</summary>
    public static void Destroy(Object obj)
    {
        obj = OwnerOf(obj);
        if (obj == null)
        {
            return;
        }
        GameObject go = obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
        }
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        obj = OwnerOf(obj);
        if (obj != null)
        {
            Object.DestroyImmediate(obj);
        }
    }

    static Object OwnerOf(Object obj)
    {
        Transform t = obj as Transform;
        return t != null ? t.gameObject : obj;
    }

    public static void DestroyChildren(Transform t)
    {
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Switches go on or off. Switching on also switches on its children, level by level, where
    /// none of them is active (the old nested-active scheme).
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
        {
            return;
        }
        if (state)
        {
            Activate(go.transform);
        }
        else
        {
            go.SetActive(false);
        }
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                return;
            }
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Activate(t.GetChild(i));
        }
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>Adds a BoxCollider to go if it has none and sizes it to its widgets.</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            box = go.AddComponent<BoxCollider>();
        }
        UpdateWidgetCollider(go);
        return box;
    }

    /// <summary>
    /// Sizes go's BoxCollider to go's widget, or to the widgets beneath it when go has none.
    /// </summary>
    public static void UpdateWidgetCollider(GameObject go)
    {
        BoxCollider box = go != null ? go.GetComponent<BoxCollider>() : null;
        if (box == null)
        {
            return;
        }
        UIWidget w = go.GetComponent<UIWidget>();
        Bounds b = w != null ? NGUIMath.BoundsOf(w.localCorners)
            : NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }

    /// <summary>
    /// A new UI hierarchy: a root with UIRoot and UIPanel on the "UI" layer, and a child "Camera"
    /// with Camera, UICamera and AudioListener. Returns the root's panel.
    /// </summary>
    public static UIPanel CreateUI(bool advanced3D)
    {
        int layer = LayerMask.NameToLayer("UI");
        GameObject root = new GameObject("UI Root");
        root.layer = layer;
        root.AddComponent<UIRoot>();
        UIPanel panel = root.AddComponent<UIPanel>();

        GameObject camGo = AddChild(root);
        camGo.name = "Camera";
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographic = !advanced3D;
        cam.cullingMask = 1 << layer;
        camGo.AddComponent<UICamera>();
        camGo.AddComponent<AudioListener>();
        return panel;
    }
}

public static class NGUIMath
{
    /// <summary>Where the pivot sits in the rect: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        int i = (int)pivot;
        return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
    }

    /// <summary>
    /// Bounds of the widgets under content (itself included) in relativeTo's local space; an
    /// ancestor of the widgets is expected. Inactive objects and disabled widgets count only when
    /// considerInactive is set.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive = false)
    {
        List<Vector3> points = new List<Vector3>();
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.localCorners)
            {
                points.Add(ToAncestor(w.transform, relativeTo, corner));
            }
        }
        return BoundsOf(points.ToArray());
    }

    internal static Bounds BoundsOf(Vector3[] points)
    {
        if (points.Length == 0)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Vector3 min = points[0];
        Vector3 max = points[0];
        foreach (Vector3 p in points)
        {
            min = new Vector3(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
            max = new Vector3(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Carries a point in t's local space up the parent chain into ancestor's space.</summary>
    static Vector3 ToAncestor(Transform t, Transform ancestor, Vector3 p)
    {
        for (; t != null && t != ancestor; t = t.parent)
        {
            Vector3 s = t.localScale;
            p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
        }
        return p;
    }
}
