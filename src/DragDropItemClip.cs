/*
 * Lets a dragged item draw outside its clipped container by giving the item's parent its own panel
 * and turning off the enclosing panel's clipping while a drag lasts.
 */
using UnityEngine;

/// <summary>
/// 解决拖拽 容器外渲染
/// </summary>
public class DragDropItemClip : UIDragDropItem {
    UIPanel mParentPanel, mDragPanel;
    UIDrawCall.Clipping mSavedClipping;

    protected override void Start()
    {
        base.Start();
        // Search starts at the grandparent, so a panel on the direct parent is skipped.
        mParentPanel = NGUITools.FindInParents<UIPanel>(mTrans.parent.parent);
        mDragPanel = mTrans.parent.gameObject.GetComponent<UIPanel>();
        if (!mDragPanel)
        {
            mDragPanel = mTrans.parent.gameObject.AddComponent<UIPanel>();
            mDragPanel.depth = mParentPanel.depth;
        }
    }

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        // The saved mode is what OnDragDropEnd puts back.
        mSavedClipping = mParentPanel.clipping;
        mParentPanel.clipping = UIDrawCall.Clipping.None;
    }

    protected override void OnDragDropEnd()
    {
        base.OnDragDropEnd();

        mParentPanel.clipping = mSavedClipping;
    }
}
