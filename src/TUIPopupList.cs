/*
 * Wraps the NGUI UIPopupList found on this object at Awake, exposing its value and letting callers
 * add change callbacks.
 */
using UnityEngine;

public class TUIPopupList : MonoBehaviour
{
    public UIPopupList popupList;

    void Awake()
    {
        popupList = GetComponent<UIPopupList>();
    }

    public void BindChangeEvent(EventDelegate.Callback callback)
    {
        // Adds to the popup's callback list; callbacks bound earlier keep firing.
        EventDelegate.Add(popupList.onChange, callback);
    }

    public string value
    {
        get { return popupList.value; }
        set { popupList.value = value; }
    }
}
