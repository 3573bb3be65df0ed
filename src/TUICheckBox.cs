/*
 * Thin wrapper over a UIToggle that exposes its checked value and collider state and binds a click
 * handler through UIEventListener.
 */
using UnityEngine;
public class TUICheckBox : MonoBehaviour
{
    public UIToggle toggle;
    public UIButton button;

    public void BindClickEvent(UIEventListener.VoidDelegate callback)
    {
        UIEventListener.Get(gameObject).onClick = callback;
    }


    ///value，重显setChecked
    public bool value
    {
        get { return toggle.value; }
        set { toggle.value = value; }
    }
    ///isColliderEnabled，碰撞体是否启用
    public bool isColliderEnabled
    {
        get { return toggle.isColliderEnabled; }
    }

    public bool enable
    {
        // Switches only this wrapper component, not the toggle or the button.
        get { return this.enabled; }
        set { this.enabled = value; }
    }
}
