/*
 * A draggable NGUI item that reports its drop and drag start through static callbacks shared by
 * every instance. When dragging begins it first reports its ID. It then either drags itself or,
 * with cloneOnDrag set, creates a copy under the static Parent and hands the active touch over to
 * that copy.
 */
using UnityEngine;
/// <summary>
/// 放掉东西的基础
/// </summary>
public class TUIDropItem : UIDragDropItem
{
    public UISprite sprite;

    //放掉以后的回调
    public static System.Action<GameObject> m_Action;
    //产生的物体放在哪里
    public static Transform Parent;
    //按下时候回调
    public static System.Action<int> m_actionID;
    //携带的ID
    public int ID;
    /// <summary>
    /// 重写放掉以后的结果
    /// </summary>
    /// <param name="surface"></param>
    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        if (m_Action != null && surface != null)
        {
            m_Action(surface);
        }
        print(surface);
    }
    /// <summary>
    /// 拖动
    /// </summary>
    public override void StartDragging()
    {
        if (!interactable) return;
        //具体回调
        if (m_actionID != null && ID != 0)
        {
            m_actionID(ID);
        }

        if (!mDragging)
        {
            if (cloneOnDrag)
            {
                mPressed = false;
                // The clone is created under Parent, not under this item's own parent. Its world
                // position is copied, so it appears where the original is, whatever Parent's
                // space.
                GameObject clone = NGUITools.AddChild(Parent.gameObject, gameObject);
                clone.transform.position = gameObject.transform.position;
                clone.transform.localRotation = transform.localRotation;
                clone.transform.localScale = transform.localScale;

                UIButtonColor bc = clone.GetComponent<UIButtonColor>();

                if (bc != null) bc.defaultColor = GetComponent<UIButtonColor>().defaultColor;

                // Moves the touch record from the original to the clone, so the following drag and
                // release events reach the clone instead.
                if (mTouch != null && mTouch.pressed == gameObject)
                {
                    mTouch.current = clone;
                    mTouch.pressed = clone;
                    mTouch.dragged = clone;
                    mTouch.last = clone;
                }

                TUIDropItem item = clone.GetComponent<TUIDropItem>();
                // The clone takes over the touch and is started as already pressed and dragging,
                // so its drag begins at once.
                item.mTouch = mTouch;
                item.mPressed = true;
                item.mDragging = true;
                item.Start();
                item.OnDragDropStart();

                if (UICamera.currentTouch == null)
                {
                    UICamera.currentTouch = mTouch;
                }

                // The original gives up the touch and is told it is no longer pressed or hovered,
                // so it stays in place as the source.
                mTouch = null;
                UICamera.Notify(gameObject, "OnPress", false);
                UICamera.Notify(gameObject, "OnHover", false);
            }
            else
            {
                mDragging = true;
                OnDragDropStart();
            }
        }
    }
    /// <summary>
    /// 技能拖动会执行一次,牵制
    /// </summary>
    public void setDrage()
    {
        // Runs the press handler as if the item had been pressed down.
        OnPress(true);
    }
}
