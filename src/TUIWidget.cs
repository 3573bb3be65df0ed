/*
 * Stores a width and height; SetSize sets both and can be overridden.
 */
using UnityEngine;

public class TUIWidget : MonoBehaviour {

    public int width { get; set; }
    public int height { get; set; }

    public virtual void SetSize(int _width, int _height)
    {
        width = _width;
        height = _height;
    }
}
