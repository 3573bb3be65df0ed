// Stand-in for NGUI (the UI plug-in): EventDelegate lists, UIEventListener and UICamera.
// Events are not raised by raycasts: UICamera.Notify sends them to an object by name, as the
// real UICamera does once it has found the object under the pointer.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;
    /// <summary>Set in a prefab: the method mMethodName of mTarget is called.</summary>
    public MonoBehaviour mTarget;
    public string mMethodName;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback callback)
    {
        mCallback = callback;
    }

    public void Execute()
    {
        if (mCallback != null)
        {
            mCallback();
        }
        else if (mTarget != null)
        {
            mTarget.gameObject.SendMessage(mMethodName);
        }
    }

    /// <summary>Appends callback to list; adding the same callback twice makes it run twice.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    /// <summary>Runs every delegate of list in order.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null)
            {
                list[i].Execute();
            }
        }
    }
}

/// <summary>Turns the event messages an object receives into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onPress;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnDoubleClick()
    {
        if (onDoubleClick != null)
        {
            onDoubleClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    /// <summary>The listener on go, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    /// <summary>One pointer's state: what it went down on, drags, and is over now.</summary>
    public class MouseOrTouch
    {
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
    }

    /// <summary>The camera of the UICamera enabled last.</summary>
    public static Camera currentCamera;
    /// <summary>The pointer whose event is being handled.</summary>
    public static MouseOrTouch currentTouch;
    /// <summary>The object under the pointer; drag-and-drop drops onto it.</summary>
    public static GameObject hoveredObject;

    public LayerMask eventReceiverMask = -1;

    void OnEnable()
    {
        currentCamera = GetComponent<Camera>();
    }

    void OnDisable()
    {
        if (currentCamera == GetComponent<Camera>())
        {
            currentCamera = null;
        }
    }

    /// <summary>Sends funcName (with obj as its argument, if any) to the components of go when go is active.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}
