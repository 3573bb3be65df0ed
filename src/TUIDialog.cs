/*
 * Base class for NGUI dialogs. Awake caches the transform via TUIBase, then InitWindowOnAwake
 * anchors the dialog's UIPanel to the scene's UIRoot, activates the object, and adds an Animation
 * component when an open or close animation type is set. ShowWindow and HideWindow pair the
 * m_IsShown flag with the object's active state. PlayAnimation registers clips by name in
 * m_DicAni, and AnimationControl advances them from pending to playing and removes them once
 * finished. Subclasses override the virtual hooks for data setup, reset and animation completion.
 */
using System;
using RalriVik;
using System.Collections.Generic;
using UnityEngine;

public class TUIDialog : TUIBase
{
    public UIPanel panel
    {
        get{
            return originPanel;
        }
    }


    [SerializeField]
    private UIPanel originPanel; //原对话框的panel


    public bool isShown
    {
        get { return m_IsShown; }
        set { m_IsShown = value; }
    }

    public int minDepth
    {
        get { return m_MinDepth; }
        set { m_MinDepth = value; }
    }

    public string dlgName
    {
        get { return m_DlgName; }
        set { m_DlgName = value; }
    }
    public UIAtlas atlas;

    [Serializable]
    public class DialogData
    {
        [Tooltip("背景Mask模式")]
        public DlgColliderMode colliderMode;//背景Mask模式
        public DlgLayerType layerType;
        [Tooltip("是否独占")]
        public bool isEngross;//是否独占
        [Tooltip("是否忽略独占")]
        public bool IsIgnoreEngross; //是否忽略独占
        [Tooltip("是否播放界面动画")]
        public bool IsShowVision;//是否播放界面动画


    }

    public DialogData dialogData;


    [Tooltip("开启界面打开方式")]
    public ANIMATION_TYPE OpenType;
    [Tooltip("关闭界面关闭方式")]
    public ANIMATION_TYPE CloseType;

    public Action<string> OnOpenAniCompleteCallback;
    public Action<string> OnCloseAniCompleteCallback;

    private bool m_IsShown = false;

    private string m_DlgName;

    private Animation m_DlgAnima;

    private int m_MinDepth = 1;


    #region 私有变量
    private List<string> m_lstOver = new List<string>();
    private List<string> m_lstStart = new List<string>();
    #endregion

    public Dictionary<string, bool> m_DicAni = new Dictionary<string, bool>();

    void Awake()
    {
        // Runs first so trans and gameObj are cached before InitWindowOnAwake does subclass setup.
        base.Awake();
       
        InitWindowOnAwake();
    }
    

    void Update()
    {
    }

    /// <summary>
    /// 对话框初始化处理
    /// </summary>
    public virtual void InitWindowOnAwake()
    {
        // Takes whichever UIRoot FindObjectOfType returns; one must exist, since its transform is
        // read below.
        UIRoot myroot = FindObjectOfType<UIRoot>();
        if (originPanel== null)
        {
            originPanel= GetComponent<UIPanel>();
        }
        originPanel.updateAnchors = UIRect.AnchorUpdate.OnEnable;

        originPanel.SetAnchor(myroot.transform);

        gameObject.SetActive(true);

        if (OpenType != ANIMATION_TYPE.NONE || CloseType != ANIMATION_TYPE.NONE)
        {
            // m_DlgAnima stays null when both types are NONE, and PlayAnimation needs it, so
            // dialogs that play clips must set one of the two types.
            m_DlgAnima = gameObject.GetComponent<Animation>();
            if (m_DlgAnima == null)
            {
                m_DlgAnima = gameObject.AddComponent<Animation>();
            }
        }
    }

    /// <summary>
    /// 对话框关闭处理
    /// </summary>
	public virtual void ResetWindow()
	{
	}
    /// <summary>
    /// 窗口数据初始化处理
    /// </summary>
    public virtual void InitWindowData()
    {
        if (dialogData==null)
        {
            dialogData=new DialogData();
        }
    }
    /// <summary>
    /// 显示窗口
    /// </summary>
    public virtual void ShowWindow()
    {
        m_IsShown = true;
        NGUITools.SetActive(gameObject, true);
    }

    public virtual void HideWindow(Action action = null)
    {
        m_IsShown = false;
        NGUITools.SetActive(gameObject, false);
        // The callback runs after the object is already inactive.
        if (action != null)
        {
            action();
        }
    }

    void AnimationControl()
    {
        // A false entry marks a clip to start: it is played and flipped to true. A true entry
        // whose clip is no longer playing is finished and gets removed. Changes are staged in the
        // two lists because the dictionary cannot be modified while its keys are enumerated.
        foreach (string item in m_DicAni.Keys)
        {
            if (m_DicAni[item] && !m_DlgAnima.IsPlaying(item))
            {
                m_lstOver.Add(item);
                continue;
            }
            if (!m_DicAni[item])
            {
                m_DlgAnima.Play(item);
                m_lstStart.Add(item);
                continue;
            }
        }

        foreach (string item in m_lstOver)
        {
            m_DicAni.Remove(item);
        }
        m_lstOver.Clear();
        foreach (string item in m_lstStart)
        {
            m_DicAni[item] = true;
        }
        m_lstStart.Clear();
    }



    /// <summary>
    /// 播放动画
    /// </summary>
    public virtual void PlayAnimation(AnimationClip clip,string strAnimationName)
    {
        m_DlgAnima.AddClip(clip, strAnimationName);
        m_DlgAnima.Play(strAnimationName);

        if (!m_DicAni.ContainsKey(strAnimationName))
        {
            // A name already present keeps its state, so replaying a clip mid-run does not reset
            // its entry.
            m_DicAni[strAnimationName] = false;
        }
    }
    /// <summary>
    /// 播放打开动画后期处理
    /// </summary>
    public virtual void OpenAniComplete()
    {
    }

    /// <summary>
    /// 播放关闭动画后期处理
    /// </summary>
    public virtual void CloseAniComplete()
    {
        // OnCloseAniCompleteCallback must be assigned before this runs.
        OnCloseAniCompleteCallback(m_DlgName);
    }
}
