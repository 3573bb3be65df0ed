/*
 * Shows a text tip through MsgListFade and recycles its GameObject. ShowMoreInfo styles the label,
 * rewinds its tweeners and queues it with the current offsets. The expiry callback hides the
 * object and pushes it into the static mPools, from which GetMoreInfo hands it out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoreInfoShow : MonoBehaviour {

    public UILabel m_InfoLabel;
    public UIPanel m_Panel;
    private float posX;
    private float posY;
    private UITweener[] tweener;

    /// <summary>
    /// -1 marks the base offset as not yet captured; Awake replaces it with the label's starting
    /// local position.
    /// </summary>
    private float basePosX = -1;
    private float basePosY = -1;

    /// <summary>
    /// Shared by all instances; holds hidden tip objects waiting for reuse.
    /// </summary>
    public static List<GameObject> mPools = new List<GameObject>();

    public static GameObject GetMoreInfo()
    {
        // Destroyed entries compare as false in Unity, so they are dropped until a live one is
        // found; an empty pool yields null.
        while (mPools.Count > 0)
        {
            if (mPools[0])
            {
                GameObject obj = mPools[0];
                obj.gameObject.SetActive(true);
                mPools.RemoveAt(0);
                return obj;
            }
            else
            {
                mPools.RemoveAt(0);
            }
        }
        return null;
    }

    /// <summary>
    /// 重置MoreInfoShow 的偏移量
    /// </summary>
    public void ResetPos()
    {
        posX = basePosX;
        posY = basePosY;
    }

    /// <summary>
    /// 让提示无偏移
    /// </summary>
    public void ResPosZero()
    {
        posX = 0;
        posY = 0;
    }

    void Awake()
    {
        if (basePosX == -1)
        {
            basePosX = m_InfoLabel.transform.localPosition.x;
            basePosY = m_InfoLabel.transform.localPosition.y;
        }
    }

    /// <summary>
    /// 显示更多信息
    /// </summary>
    /// <param name="index"></param>
    /// <param name="text"></param>
    /// <param name="destoryTime"></param>
    public void ShowMoreInfo(int index, string text, Color color, float destoryTime = 3f, int fontSize = -1, float speed = 800, float fadeTime = 1)
    {
        if (m_InfoLabel == null)
        {
            return;
        }

        m_InfoLabel.text = text;
        m_InfoLabel.color = color;
        // -1 keeps the label's current font size.
        if (fontSize != -1)
        {
            m_InfoLabel.fontSize = fontSize;
        }

        // The label's height becomes the step by which older tips in the same index group are
        // pushed up when a newer one arrives.
        float motionHeight = m_InfoLabel.localSize.y;
        Transform cachedTransform = m_InfoLabel.cachedTransform;

        // Anchors are cleared so that anchoring does not override the localPosition that
        // MsgListFade sets and animates.
        m_InfoLabel.ResetAnchors();
        m_InfoLabel.bottomAnchor.target = null;
        m_InfoLabel.leftAnchor.target = null;
        m_InfoLabel.rightAnchor.target = null;
        m_InfoLabel.topAnchor.target = null;

        m_InfoLabel.overflowMethod = UILabel.Overflow.ResizeFreely;

        // Fetched on each show: MsgListFade adds its TweenAlpha only after the first show.
        tweener = m_InfoLabel.gameObject.GetComponents<UITweener>();

        // Rewinding every tweener lets a recycled label replay its effects from the start.
        for (int i = 0; i < tweener.Length; i++)
        {
            tweener[i].enabled = true;
            tweener[i].ResetToBeginning();
        }
        // Offsets and height are truncated to int, so 12.7 becomes 12.
        MsgListFade.Instance.NewMessage(index, m_InfoLabel.gameObject,
            (int)posX, (int)posY, (int)motionHeight, destoryTime, fadeTime, speed, ()=>{
            // Covers this component being destroyed before the message expires.
            if (this && this.gameObject)
            {
                this.gameObject.SetActive(false);
                mPools.Add(this.gameObject);
            }
            
        });
    }

}
