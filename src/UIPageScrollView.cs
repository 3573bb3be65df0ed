/*
 * Scroll view that also drives a UIPageDotsBar from the horizontal scroll position, alongside
 * NGUI's scroll bars. UpdateScrollbars measures how far the content reaches past each edge of the
 * clipped view and turns the horizontal overhang into a 0 to 1 position for the dots.
 * UpdatePosition treats a dots bar like a scroll bar, so position updates reach it even when no
 * scroll bar is set.
 */
using UnityEngine;

public class UIPageScrollView : UIScrollView
{
    public UIPageDotsBar dotsBar;

    public override void UpdateScrollbars(bool recalculateBounds)
    {
        if (mPanel == null)
            return;

        // A dots bar on its own is enough to enter this branch.
        if (horizontalScrollBar != null || verticalScrollBar != null || dotsBar != null)
        {
            if (recalculateBounds)
            {
                mCalculatedBounds = false;
                mShouldMove = shouldMove;
            }

            Bounds b = bounds;
            Vector2 bmin = b.min;
            Vector2 bmax = b.max;

            if (horizontalScrollBar != null && bmax.x > bmin.x)
            {
                Vector4 clip = mPanel.finalClipRegion;
                int intViewSize = Mathf.RoundToInt(clip.z);
                // An odd view width is made even, so 801 becomes 800 and the half size is exactly
                // 400; soft clipping then narrows it by the softness.
                if ((intViewSize & 1) != 0) intViewSize -= 1;
                float halfViewSize = intViewSize * 0.5f;
                halfViewSize = Mathf.Round(halfViewSize);
                if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.x;
                float contentSize = bmax.x - bmin.x;
                float viewSize = halfViewSize * 2f;

                float contentMin = bmin.x;
                float contentMax = bmax.x;
                float viewMin = clip.x - halfViewSize;
                float viewMax = clip.x + halfViewSize;

                // Write the final values back
                contentMin = viewMin - contentMin;
                contentMax = contentMax - viewMax;
                UpdateScrollbars(horizontalScrollBar, contentMin, contentMax, contentSize, viewSize, false);
            }

            if (verticalScrollBar != null && bmax.y > bmin.y)
            {
                Vector4 clip = mPanel.finalClipRegion;
                int intViewSize = Mathf.RoundToInt(clip.w);
                if ((intViewSize & 1) != 0) intViewSize -= 1;
                float halfViewSize = intViewSize * 0.5f;
                halfViewSize = Mathf.Round(halfViewSize);
                if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.y;

                float contentSize = bmax.y - bmin.y;
                float viewSize = halfViewSize * 2f;

                float contentMin = bmin.y;
                float contentMax = bmax.y;
                float viewMin = clip.y - halfViewSize;
                float viewMax = clip.y + halfViewSize;

                // Write the final values back
                contentMin = viewMin - contentMin;
                contentMax = contentMax - viewMax;
                UpdateScrollbars(verticalScrollBar, contentMin, contentMax, contentSize, viewSize, true);
            }

            // The dots follow horizontal scrolling only and are skipped when the content has no
            // width.
            if (dotsBar != null && bmax.x > bmin.x)
            {
                Vector4 clip = mPanel.finalClipRegion;
                int intViewSize = Mathf.RoundToInt(clip.z);
                if ((intViewSize & 1) != 0) intViewSize -= 1;   //与1进行按位与，取余    5 & 1=1     基数按位与1等于1     
                float halfViewSize = intViewSize * 0.5f;
                halfViewSize = Mathf.Round(halfViewSize);       // 将结果四舍五入取整,半径
                if (mPanel.clipping == UIDrawCall.Clipping.SoftClip) halfViewSize -= mPanel.clipSoftness.x;

                float contentSize = bmax.x - bmin.x;            //xmax为屏幕宽度/2, xmin为-屏幕宽度/2     xmax-xmin=屏幕宽度=contentSize   clip.x为中心点

                float contentMin = bmin.x;      //整体UIPanel的左边界， 
                float contentMax = bmax.x;      //整体UIPanel的右边界，
                float viewMin = clip.x - halfViewSize;      //当前界面的左边界  
                float viewMax = clip.x + halfViewSize;      //当前界面的右边界

                contentMin = viewMin - contentMin;          //当前左边界与整体UIPanel的左边界的距离
                contentMax = contentMax - viewMax;          //整体UIPanel的右边界与当前右边界的距离

                // Write the final values back
                contentMin = Mathf.Clamp01(contentMin / contentSize);
                contentMax = Mathf.Clamp01(contentMax / contentSize);
                float fCheckValue = contentMin + contentMax;

                // Example: content from -1000 to 1000 and a view centred at 200 with half size 300
                // give overhangs of 900 and 500, which normalise to 0.45 and 0.25. Then 0.45 / 0.7
                // ≈ 0.64, and with 3 dots RoundToInt(1.29) selects the middle one. When the
                // content fits inside the view, both values clamp to 0 and the first dot is
                // chosen.
                dotsBar.UpdateDotsBar(fCheckValue > 0f ? contentMin / fCheckValue : 0f);
            }
        }
        else if (recalculateBounds)
        {
            mCalculatedBounds = false;
        }
    }

    public override void UpdatePosition()
    {
        if (!mIgnoreCallbacks)
        {
            if (horizontalScrollBar != null || verticalScrollBar != null || dotsBar != null)
            {
                // While this flag is set, any call that reaches this method during SetDragAmount
                // or UpdateScrollbars returns at once instead of recursing.
                mIgnoreCallbacks = true;
                mCalculatedBounds = false;
                Vector2 offset = NGUIMath.GetPivotOffset(contentPivot);

                // Without a scroll bar, an axis falls back to the content pivot, with y inverted
                // as 1 - offset.y.
                float x = horizontalScrollBar != null ? horizontalScrollBar.value : offset.x;
                float y = verticalScrollBar != null ? verticalScrollBar.value : (1f - offset.y);

                SetDragAmount(x, y, false);
                // Recomputes bounds, which also moves the dots to the new position.
                UpdateScrollbars(true);
                mIgnoreCallbacks = false;
            }
        }
    }
}
