using UnityEngine;

/// <summary>
/// Base of the control wrappers.
/// </summary>
public class TUIControlBase : MonoBehaviour
{
    /// <summary>
    /// A copy of this control's object under the same parent, with its local transform reset.
    /// </summary>
    protected T Clone<T>() where T : Component
    {
        GameObject obj = Object.Instantiate(gameObject);
        Transform parent = transform.parent;
        if (parent != null)
        {
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;
        }
        return obj.GetComponent<T>();
    }
}
