/*
 * Wraps an NGUI UIInput. It passes each property straight through to the input and adds callbacks
 * to its submit and change event lists.
 */
using UnityEngine;

public class TUIInput : MonoBehaviour
{
    public UIInput input;


    public void BindSubmitEvent(EventDelegate.Callback callback)
    {
        // Adds to the input's callback list rather than replacing it, so callbacks bound earlier
        // keep firing.
        EventDelegate.Add(input.onSubmit, callback);
    }

    public void BindChangeEvent(EventDelegate.Callback callback)
    {
        EventDelegate.Add(input.onChange, callback);
    }

    public string value
    {
        get { return input.value; }
        set { input.value = value; }
    }

    public string defaultText
    {
        get { return input.defaultText; }
        set { input.defaultText = value; }
    }

    public bool isSelected
    {
        get { return input.isSelected; }
        set { input.isSelected = value; }
    }

    public int cursorPosition
    {
        get { return input.cursorPosition; }
        set { input.cursorPosition = value; }
    }

    public int selectionStart
    {
        get { return input.selectionStart; }
        set { input.selectionStart = value; }
    }

    public int selectionEnd
    {
        get { return input.selectionEnd; }
        set { input.selectionEnd = value; }
    }

    /// <summary>
    /// Enables or disables this wrapper component, not the wrapped UIInput.
    /// </summary>
    public bool enable
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
