// Stand-in for NGUI (the UI plug-in): UIGrid and UITable lay out their children.
// Both reposition once at Start and again on the frame after repositionNow is set, then disable
// themselves.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the layouts: they reposition at Start, and in the Update after repositionNow is set.</summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
    protected bool mReposition;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        if (mReposition)
        {
            Reposition();
        }
        enabled = false;
    }

    public abstract void Reposition();
}

public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    /// <summary>Cells per row (Horizontal) or per column (Vertical); 0 means no wrapping.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;
    public OnReposition onReposition;

    /// <summary>Children in layout order: sibling order, or sorted as sorting says.</summary>
    public List<Transform> GetChildList()
    {
        return ChildList(transform, hideInactive, (int)sorting);
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    /// <summary>Puts the children on cells of cellWidth x cellHeight, the first at the origin, going right and down.</summary>
    public override void Reposition()
    {
        mReposition = false;
        int along = 0;
        int across = 0;
        foreach (Transform t in GetChildList())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * along, -cellHeight * across, z)
                : new Vector3(cellWidth * across, -cellHeight * along, z);
            if (++along == maxPerLine)
            {
                along = 0;
                ++across;
            }
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }

    /// <summary>Shared by UIGrid and UITable, whose Sorting enums list the same modes in the same order.</summary>
    internal static List<Transform> ChildList(Transform parent, bool hideInactive, int sorting)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        if (sorting == (int)Sorting.Alphabetic)
        {
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }
        else if (sorting == (int)Sorting.Horizontal)
        {
            list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        }
        else if (sorting == (int)Sorting.Vertical)
        {
            list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        }
        return list;
    }
}

public class UITable : UIWidgetContainer
{
    public enum Direction
    {
        Down,
        Up,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    /// <summary>Cells per row; 0 puts every child in one row.</summary>
    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    public List<Transform> GetChildList()
    {
        return UIGrid.ChildList(transform, hideInactive, (int)sorting);
    }

    /// <summary>
    /// Lays the children out in rows and columns sized by their widgets' bounds: each column is as
    /// wide as its widest cell, each row as tall as its tallest, with padding around every cell.
    /// Rows go down from the origin (or up with Direction.Up).
    /// </summary>
    public override void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        if (list.Count == 0)
        {
            return;
        }
        int cols = columns > 0 ? columns : list.Count;
        int rows = (list.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[list.Count];
        float[] colX = new float[cols + 1];
        float[] rowY = new float[rows + 1];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
            colX[i % cols + 1] = System.Math.Max(colX[i % cols + 1], bounds[i].size.x + padding.x * 2f);
            rowY[i / cols + 1] = System.Math.Max(rowY[i / cols + 1], bounds[i].size.y + padding.y * 2f);
        }
        for (int c = 1; c <= cols; ++c)
        {
            colX[c] += colX[c - 1];
        }
        for (int r = 1; r <= rows; ++r)
        {
            rowY[r] += rowY[r - 1];
        }
        for (int i = 0; i < list.Count; ++i)
        {
            Bounds b = bounds[i];
            float x = colX[i % cols] + padding.x - b.min.x;
            float top = rowY[i / cols] + padding.y;
            float y = direction == Direction.Down ? -top - b.max.y : top - b.min.y;
            list[i].localPosition = new Vector3(x, y, list[i].localPosition.z);
        }
    }
}
