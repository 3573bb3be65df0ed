/*
 * Manages NGUI dialogs and bridges script item types to native list, page and grid items. The
 * three CrossBind classes wrap a script instance in a native TUIPageItem, TUIListItem or
 * TUIGridItem subclass, and forward each native call to the matching script method through the
 * active ThreadContext. ITwUIRoot is a static facade that forwards every call to the TwUIRoot
 * singleton. TwUIRoot builds one UI root with five layer roots on first use. Opening a dialog
 * loads a prefab by name, parents it under its layer root, records it in m_dicShownDlg, and lifts
 * its panel depths above what that layer already shows. Closing removes the record after an
 * optional close animation.
 */
using System;
using System.Collections.Generic;
using CLRSharp;
using UnityEngine;
using RalriVik;

namespace TwUI
{
	/// <summary>
	/// Tells the script engine which native type this binder serves, and creates a forwarding
	/// wrapper for each script instance of that type.
	/// </summary>
	class TwPageItemCrossBind : ICrossBind
	{
		public Type Type
		{
			get
			{
				return typeof(TUIPageItem);
			}
		}
		public object CreateBind(CLRSharp_Instance inst)
		{
			return new ItemBind(inst);
		}
		public class ItemBind : TUIPageItem
		{
			CLRSharp_Instance inst;
			IMethod _Refresh;
			IMethod _InitPageItem;
			IMethod _SetItemPanel;
			/// <summary>
			/// Resolves the three script methods once, so later calls only invoke them. Matching
			/// uses Contains, so any method whose name includes the word qualifies, and a later
			/// match overwrites an earlier one. If no name matches, the field stays null.
			/// </summary>
			public ItemBind(CLRSharp_Instance inst)
			{
				ThreadContext actx = ThreadContext.activeContext;
				this.inst = inst;
				string[] ms = this.inst.type.GetMethodNames();
				foreach (string m in ms)
				{
					if (m.Contains("Refresh"))
					{
						// The lookup also requires the exact parameter list (int, object[]), so a
						// Refresh overload with other parameters is not picked up.
						_Refresh = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(int))), actx.environment.GetType(typeof(object[]))));
					}
					if (m.Contains("InitPageItem"))
					{
						_InitPageItem = this.inst.type.GetMethod(m, MethodParamList.constEmpty());
					}
					if (m.Contains("SetItemPanel"))
					{
						_SetItemPanel = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(string))), actx.environment.GetType(typeof(UnityEngine.GameObject))));
					}
				}
			}
			/// <summary>
			/// The params array goes through as one element, which fills the script method's
			/// object[] parameter. For example, Refresh(3, a, b) sends { 3, { a, b } }.
			/// </summary>
			public void Refresh(int index, params object[] objs)
			{
				ThreadContext actx = ThreadContext.activeContext;
				_Refresh.Invoke(actx, inst, new object[] { index , objs  });
			}
			public void InitPageItem()
			{
				ThreadContext actx = ThreadContext.activeContext;
				// A null argument array matches the empty parameter list used when this method was
				// resolved.
				_InitPageItem.Invoke(actx, inst, null);
			}
			public void SetItemPanel(string name, GameObject go)
			{
				ThreadContext actx = ThreadContext.activeContext;
				_SetItemPanel.Invoke(actx, inst, new object[] { name , go  });
			}
		}
	}
	class TwListItemCrossBind : ICrossBind
	{
		public Type Type
		{
			get
			{
				return typeof(TUIListItem);
			}
		}
		public object CreateBind(CLRSharp_Instance inst)
		{
			return new ItemBind(inst);
		}
		public class ItemBind : TUIListItem
		{
			CLRSharp_Instance inst;
			IMethod _Refresh;
			IMethod _InitListItem;
			IMethod _SetItemPanel;
			/// <summary>
			/// Uses the same name scan and last-match rule as the page-item binder, with
			/// InitListItem in place of InitPageItem.
			/// </summary>
			public ItemBind(CLRSharp_Instance inst)
			{
				ThreadContext actx = ThreadContext.activeContext;
				this.inst = inst;
				string[] ms = this.inst.type.GetMethodNames();
				foreach (string m in ms)
				{
					if (m.Contains("Refresh"))
					{
						_Refresh = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(int))), actx.environment.GetType(typeof(object[]))));
					}
					if (m.Contains("InitListItem"))
					{
						_InitListItem = this.inst.type.GetMethod(m, MethodParamList.constEmpty());
					}
					if (m.Contains("SetItemPanel"))
					{
						_SetItemPanel = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(string))), actx.environment.GetType(typeof(UnityEngine.GameObject))));
					}
				}
			}
			public void Refresh(int index, params object[] objs)
			{
				ThreadContext actx = ThreadContext.activeContext;
				// Packs index and the whole objs array as the two arguments, as in the page-item
				// binder.
				_Refresh.Invoke(actx, inst, new object[] { index , objs  });
			}
			public void InitListItem()
			{
				ThreadContext actx = ThreadContext.activeContext;
				_InitListItem.Invoke(actx, inst, null);
			}
			public void SetItemPanel(string name, GameObject go)
			{
				ThreadContext actx = ThreadContext.activeContext;
				_SetItemPanel.Invoke(actx, inst, new object[] { name , go  });
			}
		}
	}
	/// <summary>
	/// Same binding as TwPageItemCrossBind, for TUIGridItem.
	/// </summary>
	class TwGridItemCrossBind : ICrossBind
	{
		public Type Type
		{
			get
			{
				return typeof(TUIGridItem);
			}
		}
		public object CreateBind(CLRSharp_Instance inst)
		{
			return new ItemBind(inst);
		}
		public class ItemBind : TUIGridItem
		{
			CLRSharp_Instance inst;
			IMethod _Refresh;
			IMethod _InitGridItem;
			IMethod _SetItemPanel;
			/// <summary>
			/// Uses the same resolution as the other two binders. A name is tested against all
			/// three keywords, so a single method could fill more than one field.
			/// </summary>
			public ItemBind(CLRSharp_Instance inst)
			{
				ThreadContext actx = ThreadContext.activeContext;
				this.inst = inst;
				string[] ms = this.inst.type.GetMethodNames();
				foreach (string m in ms)
				{
					if (m.Contains("Refresh"))
					{
						_Refresh = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(int))), actx.environment.GetType(typeof(object[]))));
					}
					if (m.Contains("InitGridItem"))
					{
						_InitGridItem = this.inst.type.GetMethod(m, MethodParamList.constEmpty());
					}
					if (m.Contains("SetItemPanel"))
					{
						_SetItemPanel = this.inst.type.GetMethod(m, MethodParamList.Make((actx.environment.GetType(typeof(string))), actx.environment.GetType(typeof(UnityEngine.GameObject))));
					}
				}
			}
			public void Refresh(int index, params object[] objs)
			{
				ThreadContext actx = ThreadContext.activeContext;
				_Refresh.Invoke(actx, inst, new object[] { index , objs  });
			}
			public void InitGridItem()
			{
				ThreadContext actx = ThreadContext.activeContext;
				_InitGridItem.Invoke(actx, inst, null);
			}
			public void SetItemPanel(string name, GameObject go)
			{
				ThreadContext actx = ThreadContext.activeContext;
				_SetItemPanel.Invoke(actx, inst, new object[] { name , go  });
			}
		}
	}

    /// <summary>
    /// Each member only forwards to TwUIRoot.Instance, so script code can reach the dialog system
    /// without access to the internal class.
    /// </summary>
    public static class ITwUIRoot
    {        
        /// <summary>
        /// OPEN_DLG is 1 and CLOSE_DLG is therefore 2. These match the values of
        /// TwUIRoot.EVENT_TYPE.
        /// </summary>
        public enum EVENT_TYPE
        {
            OPEN_DLG = 1,
            CLOSE_DLG
        }

        static public void RegistEvent(int type, Action<TwEvtArgs> handler)
        {
            TwUIRoot.Instance.RegistEvent(type, handler);
        }
        static public void UnRegistEvent(int type, Action<TwEvtArgs> handler)
        {
            TwUIRoot.Instance.UnRegistEvent(type, handler);
        }
        static public GameObject AddChild(GameObject parent, GameObject prefab)
        {
            return NGUITools.AddChild(parent, prefab);
        }
        /// <summary>
        /// Both callbacks replace any earlier ones stored on the singleton, so they also fire for
        /// later dialogs until another open call replaces them.
        /// </summary>
        static public TUIDialog OpenDlg(string strDlg, Action<string> callback = null, Action<string> callback_UISortingOrder = null)
        {
            return TwUIRoot.Instance.OpenDialog(strDlg, callback, callback_UISortingOrder);
        }
        static public void CloseDlg(string strDlg, Action<string> callback=null)
        {
            TwUIRoot.Instance.CloseDialog(strDlg, callback);
        }
        static public TUIDialog FindDlg(string strDlg)
        {
            return TwUIRoot.Instance.FindDialog(strDlg);
        }
        /// <summary>
        /// Removes every dialog that is currently recorded, without playing close animations.
        /// </summary>
        static public void ClearDlg()
        {
            TwUIRoot.Instance.CloseAllDialog();
        }
        static public void CloseDlgByChgScene()
        {
            TwUIRoot.Instance.CloseDlgByChgScene();
        }
        static public TUISprite AddSpriteAnim(GameObject target, UIAtlas atlas, string prefix, int frameRate, bool loop)
        {
            return TwUIRoot.Instance.AddSpriteAnim(target, atlas, prefix, frameRate, loop);
        }
        static public void RemoveSpriteAnim(GameObject target)
        {
            TwUIRoot.Instance.RemoveSpriteAnim(target);
        }
        static public TUILabel CreateLabel(GameObject parent, string prefabName, bool isChildObj = false)
        {
            return TwUIRoot.Instance.CreateLabel(parent, prefabName, isChildObj);
        }
        static public TUIButton CreateButton(GameObject parent, string prefabName)
        {
            return TwUIRoot.Instance.CreateButton(parent, prefabName);
        }
        static public TUISprite CreateSprite(GameObject parent, string prefabName)
        {
            return TwUIRoot.Instance.CreateSprite(parent, prefabName);
        }
        static public Vector3 WorldToUI(Vector3 point)
        {
            return TwUIRoot.Instance.WorldToUI(point);
        }
        static public TUIDialog ShowMessageBox(string strDlg, Action<string> callback, Action<string> callback_UISortingOrder, string tileText, string childText)
        {
            return TwUIRoot.Instance.ShowMessageBox(strDlg, callback, callback_UISortingOrder, tileText, childText);
        }
        static public void HideUIDlg()
        {
            TwUIRoot.Instance.HideUIDlg();
        }
        static public void ShowUIDlg()
        {
            TwUIRoot.Instance.ShowUIDlg();
        }
    }
    

    

    /// <summary>
    /// Event arguments that carry a dialog's name. The constructor sets only m_strDlg, so m_dialog
    /// stays null unless a caller assigns it.
    /// </summary>
    public class TwDlgAgrs : TwEvtArgs
    {
        public string m_strDlg;
        public TUIDialog m_dialog;
        public TwDlgAgrs(object sender,int evtType, string strDlg) :base(sender,evtType)
	    {
            m_strDlg = strDlg;
	    }
    }

    internal class TwUIRoot : Singleton<TwUIRoot> 
    {
        public enum EVENT_TYPE
        {
            OPEN_DLG = 1,
            CLOSE_DLG
        }

        /// <summary>
        /// Updated by DoShowDialog to the dialog shown most recently.
        /// </summary>
        TUIDialog m_currentDlg;
        public Transform m_transRoot;                   //UIRoot根结点
        public Transform m_transNormalRoot;             //普通UI根结点
        public Transform m_transPopupRoot;              //顶层UI根结点
        public Transform m_transFixedRoot;              //固定UI根结点
        public Transform m_transSpecialRoot;            //特殊UI根结点
        public Transform m_transBloodTextRoot;            //BloodText根结点

        /// <summary>
        /// These hold one handler each. Every open, message-box or close call overwrites them, so
        /// the handler that runs is the one stored at the moment it fires.
        /// </summary>
        public Action<string> OnOpenDialog;
        public Action<string> OnCloseDialog;
        public Action<string> OnUIPnlDepth;


        /// <summary>
        /// The steps run in order: create or reject, then show and register, then fix depth. A null
        /// return means the name is already open or no prefab was found, and in that case neither
        /// callback runs.
        /// </summary>
        public TUIDialog OpenDialog(string strDlg, Action<string> callback, Action<string> callback_UISortingOrder)
        {
            OnOpenDialog = callback;
            OnUIPnlDepth = callback_UISortingOrder;
            TUIDialog dialog = CheckShowDialog(strDlg);
            if (dialog == null)
                return null;
            DoShowDialog(dialog, strDlg);
            AdjustDialogDepth(dialog, strDlg);

            return dialog;
        }

        /// <summary>
        /// 关闭指定Dialog
        /// </summary>
        public void CloseDialog(string strDlg, Action<string> onComplete = null)
        {
            // Stored before the early return, so a close request for a name that is not open still
            // replaces the handler but never calls it.
            OnCloseDialog = onComplete;

            if (!m_dicShownDlg.ContainsKey(strDlg)) return;
            TUIDialog targetDialog = m_dicShownDlg[strDlg];
            // With a close animation, removal is deferred. RemoveDialog runs when the animation
            // reports completion, and the dialog stays in m_dicShownDlg until then.
            if (targetDialog != null && targetDialog.CloseType!=ANIMATION_TYPE.NONE)
            {
                AnimationClip clip = ITwLoader.LoadAsset("animation", "Widget_CloseAni") as AnimationClip;
                targetDialog.PlayAnimation(clip, "Close");
                targetDialog.OnCloseAniCompleteCallback = RemoveDialog;
            }
            else
            {
                RemoveDialog(strDlg);
            }
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException if the name is not recorded. The
        /// order is: destroy the object, forget the name, then notify with the name.
        /// </summary>
        public void RemoveDialog(string strDlg)
        {
            NGUITools.Destroy(m_dicShownDlg[strDlg].gameObject);
            m_dicShownDlg.Remove(strDlg);

            if (OnCloseDialog != null)
                OnCloseDialog(strDlg);
        }

        /// <summary>
        /// Minimum panel depths per layer: fixed 2, blood text 50, normal 100, popup 350, special
        /// 500. A new dialog never starts below its layer's value, so higher layers draw over lower
        /// ones.
        /// </summary>
        int fixedDlgDepth = 2;
        int normalDlgDepth = 100;
        int popupDlgDepth = 350;
        int specialDlgDepth = 500;
        int BloodTextDlgDepth = 50;
        /// <summary>
        /// 关闭所有的弹出窗口，包括应提示窗口
        /// </summary>
        public void CloseAllDialog(bool bForce = false)
        {
            // Takes a snapshot of the keys, because RemoveDialog removes entries and enumerating
            // the dictionary directly would fail. Each removal fires whatever OnCloseDialog holds.
            List<string> listItems = new List<string>(m_dicShownDlg.Keys);
            for (int i = 0; i < listItems.Count; i++)
            {
                RemoveDialog(listItems[i]);
            }
        }

        public void CloseDlgByChgScene()
        {
        } 

        Dictionary<string, TUIDialog> m_dicShownDlg = new Dictionary<string, TUIDialog>();

        /// <summary>
        /// DestroyImmediate destroys the root and its layer roots together. Unity then compares the
        /// destroyed transforms equal to null, so the next CheckUIRoot rebuilds the whole
        /// hierarchy.
        /// </summary>
        public void CloseUIRoot()
        {
            if (m_transRoot == null)
                return;

            UnityEngine.Object.DestroyImmediate(m_transRoot.gameObject);
            m_dicShownDlg.Clear();
        }
        /// <summary>
        /// Returns null for a name that is not open or is already removed. A dialog still playing
        /// its close animation is still found.
        /// </summary>
        public TUIDialog FindDialog(string strDlg)
        {
            if (m_dicShownDlg.ContainsKey(strDlg))
            {
                return m_dicShownDlg[strDlg];
            }

            return null;
        }

        public TUIDialog ShowMessageBox(string strDlg, Action<string> callback, Action<string> callback_UISortingOrder, string tileText,string childText)
        {
            OnOpenDialog = callback;
            OnUIPnlDepth = callback_UISortingOrder;
            // The explicit cast throws InvalidCastException if the prefab's TUIDialog is not a
            // TUIMessageBox. A null result from CheckShowDialog passes through the cast unchanged.
            TUIMessageBox messageBox = (TUIMessageBox)CheckShowDialog(strDlg);
            if (messageBox == null)
                return null;

            if (messageBox != null)
            {

                // Texts are set before DoShowDialog, so they are in place when the open callback
                // and open animation run.
                messageBox.SetTileMessage(tileText);
                messageBox.SetMessage(childText);
                //取按钮文本
                string Cancelstr = TwKVconfig.GetStrById(10010);
                string okstr = TwKVconfig.GetStrById(10009);
                messageBox.SetBtnCallBack1(Cancelstr);
                messageBox.SetBtnCallBack2(okstr);
                DoShowDialog(messageBox, strDlg);
                AdjustDialogDepth(messageBox, strDlg);
            }

            return messageBox;

        }
        public TUISprite AddSpriteAnim(GameObject target, UIAtlas atlas, string prefix, int frameRate, bool loop)
        {
            return TwUIUtil.AddSpriteAnim(target, atlas, prefix, frameRate, loop);
        }
        public void RemoveSpriteAnim(GameObject target)
        {
            TwUIUtil.RemoveSpriteAnim(target);
        }
        /// <summary>
        /// 创建Label
        /// 存在资源包中,与NGUI绑定
        /// </summary>
        public TUILabel CreateLabel(GameObject parent, string prefabName, bool isChildObj = false)
        {
            GameObject objPrefab = ITwLoader.LoadAsset("ui", prefabName) as GameObject;
            if (objPrefab == null)
            {
                TwLog.e("There are not find objPrefab by Name : " + prefabName);
                return null;
            }
            TUILabel label = null;
            // When isChildObj is true, the label may sit on any descendant of the new instance
            // rather than on its top object.
            if (!isChildObj)
                label = NGUITools.AddChild(parent, objPrefab).GetComponent<TUILabel>();
            else
                label = NGUITools.AddChild(parent, objPrefab).GetComponentInChildren<TUILabel>();
            return label;
        }

        /// <summary>
        /// 创建Button
        /// 存在资源包中,与NGUI绑定
        /// </summary>
        public TUIButton CreateButton(GameObject parent, string prefabName)
        {
            GameObject objPrefab = ITwLoader.LoadAsset("ui", prefabName) as GameObject;
            if (objPrefab == null)
            {
                TwLog.e("There are not find objPrefab by Name : " + prefabName);
                return null;
            }
            TUIButton button = NGUITools.AddChild(parent, objPrefab).GetComponent<TUIButton>();
            return button;
        }

        /// <summary>
        /// 创建Sprite
        /// 存在资源包中,与NGUI绑定
        /// </summary>
        public TUISprite CreateSprite(GameObject parent, string prefabName)
        {
            GameObject objPrefab = ITwLoader.LoadAsset("ui", prefabName) as GameObject;
            if (objPrefab == null)
            {
                TwLog.e("There are not find objPrefab by Name : " + prefabName);
                return null;
            }
            TUISprite sprite = NGUITools.AddChild(parent, objPrefab).GetComponent<TUISprite>();

            return sprite;
        }

        /// <summary>
        /// Projects a world point through the main camera to screen space, then back into the UI
        /// camera's world space. If no UI camera is current, the result is the origin. Either way z
        /// is flattened to 0.
        /// </summary>
        public Vector3 WorldToUI(Vector3 point)
        {
            //three step change
            Vector3 screenpos = Camera.main.WorldToScreenPoint(point);
            Vector3 desiredPos = Vector3.zero;
            if (UICamera.currentCamera != null)
            {
                 desiredPos = UICamera.currentCamera.ScreenToWorldPoint(screenpos);
            }
            desiredPos.z = 0;
            return desiredPos;
        }

        /// <summary>
        /// The UI camera clears only depth and has depth 1, so it draws after a depth-0 scene
        /// camera without wiping that camera's image. Clicks reach only objects on the "UI" layer.
        /// </summary>
        private void SettingUIRoot()
        {
            if (m_transRoot == null)
                return;

            //Camera UI渲染
            Transform oCamera = m_transRoot.FindChild("Camera");
            oCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            oCamera.GetComponent<Camera>().backgroundColor = Color.black;
            oCamera.GetComponent<Camera>().depth = 1;
            oCamera.GetComponent<UICamera>().eventReceiverMask = LayerMask.GetMask(new string[]{"UI"});
            // Removing the AudioListener avoids having a second listener alongside the scene
            // camera's.
            UnityEngine.Object.Destroy(oCamera.GetComponent<AudioListener>());

            //这里暂时保持常驻
            UnityEngine.Object.DontDestroyOnLoad(m_transRoot);
        }
        /// <summary>
        /// Safe to call repeatedly, because each root is created only when it is null. The layer
        /// roots are children of m_transRoot, so destroying the root removes all of them.
        /// </summary>
        private void CheckUIRoot(int layer = 0)
        {
            if (m_transRoot == null)
            {
                m_transRoot = NGUITools.CreateUI(false).transform;
                UIRoot oClassUIRoot = m_transRoot.GetComponent<UIRoot>();
                // Constrained scaling against a 640x960 design size, fitted by width, so the UI
                // scales with screen width.
                oClassUIRoot.scalingStyle = UIRoot.Scaling.Constrained;
                oClassUIRoot.manualHeight = 960;
                oClassUIRoot.manualWidth = 640;
                oClassUIRoot.fitWidth = true;
                oClassUIRoot.fitHeight = false;
                // Lifting the root to y 9999 keeps the UI far from scene objects in world space.
                m_transRoot.position = new Vector3(0, 9999, 0);
                SettingUIRoot();
            }
            if (m_transNormalRoot == null)
            {
                m_transNormalRoot = NGUITools.AddChild(m_transRoot.gameObject).transform;
                m_transNormalRoot.name = "UINormalWindowRoot";
            }
            if (m_transFixedRoot == null)
            {
                m_transFixedRoot = NGUITools.AddChild(m_transRoot.gameObject).transform;
                m_transFixedRoot.name = "UIFixedWindowRoot";
            }
            if (m_transPopupRoot == null)
            {
                m_transPopupRoot = NGUITools.AddChild(m_transRoot.gameObject).transform;
                m_transPopupRoot.name = "UIPopupWindowRoot";
                // Moves the popup root 1000 units toward negative z, in front of the other layer
                // roots.
                m_transPopupRoot.position = new Vector3(m_transPopupRoot.position.x, m_transPopupRoot.position.y, m_transPopupRoot.position.z - 1000);
            }
            if (m_transSpecialRoot == null)
            {
                m_transSpecialRoot = NGUITools.AddChild(m_transRoot.gameObject).transform;
                m_transSpecialRoot.name = "UISpecialWindowRoot";
            }
            if (m_transBloodTextRoot == null)
            {
                m_transBloodTextRoot = NGUITools.AddChild(m_transRoot.gameObject).transform;
                m_transBloodTextRoot.name = "UIBloodTextWindowRoot";
            }
        }

        /// <summary>
        /// Reads the layer from the prefab's component before the prefab is instantiated. An
        /// unknown layer logs an error and falls back to the UI root itself.
        /// </summary>
        private Transform GetDialogRoot(TUIDialog dialog)
        {
            if (dialog.dialogData.layerType == DlgLayerType.Normal)
            {
                return m_transNormalRoot;
            }
            else if (dialog.dialogData.layerType == DlgLayerType.PopUp)
            {
                return m_transPopupRoot;
            }
            else if (dialog.dialogData.layerType == DlgLayerType.Fixed)
            {
                return m_transFixedRoot;
            }
            else if (dialog.dialogData.layerType == DlgLayerType.Special)
            {
                return m_transSpecialRoot;
            }
            else if (dialog.dialogData.layerType == DlgLayerType.BloodText)
            {
                return m_transBloodTextRoot;
            }
            else
            {
                Debuger.LogError("not correct uiroot");
            }

            return m_transRoot;
        }

        /// <summary>
        /// Makes sure the roots exist, then rejects a duplicate name or a missing prefab by
        /// returning null. Otherwise it instantiates the prefab under its layer root and names both
        /// the object and the dialog after strDlg, which is the key used everywhere else.
        /// </summary>
        private TUIDialog CheckShowDialog(string strDlg)
        {
            CheckUIRoot();
            if (m_dicShownDlg.ContainsKey(strDlg))
            {
                Debuger.LogError("There are already has Window :" + strDlg);
                return null;
            }
            GameObject objPrefab = ITwLoader.LoadAsset("ui", strDlg) as GameObject;
            if (objPrefab == null)
            {
                Debuger.LogError("There are not find objPrefab by Name : " + strDlg);
                return null;
            }
            Transform parentTrans = GetDialogRoot(objPrefab.GetComponent<TUIDialog>());
            GameObject newdlg = NGUITools.AddChild(parentTrans.gameObject, objPrefab);
            newdlg.name = strDlg;
            
            TUIDialog Dialog = newdlg.GetComponent<TUIDialog>();
            Dialog.dlgName = strDlg;
            return Dialog;
        }


        /// <summary>
        /// 调整UI的Depth值，避免被遮挡
        /// </summary>
        void AdjustDialogDepth(TUIDialog dialog, string strDlg)
        {
            // pnlMaxDepth is one above the deepest panel already under the layer root, but never
            // below the layer's base value. For example, a normal root whose maximum is 120 gives
            // 121, while a maximum of 40 gives 41, which is raised to 100. The new dialog is
            // already under that root when it is scanned.
            DlgLayerType layerType = dialog.dialogData.layerType;
            int pnlMaxDepth = 1;
            if (layerType == DlgLayerType.Normal)
            {
                pnlMaxDepth = Mathf.Clamp(TwUIUtil.GetMaxTargetDepth(m_transNormalRoot.gameObject, false) + 1, normalDlgDepth, int.MaxValue);
                Debuger.Log("[WindowLayerType.Normal] maxDepth is " + pnlMaxDepth + dialog.dlgName);
            }
            else if (layerType == DlgLayerType.PopUp)
            {
                pnlMaxDepth = Mathf.Clamp(TwUIUtil.GetMaxTargetDepth(m_transPopupRoot.gameObject, false) + 1, popupDlgDepth, int.MaxValue);
                Debuger.Log("[WindowLayerType.PopUp] maxDepth is " + pnlMaxDepth);
            }
            else if (layerType == DlgLayerType.Fixed)
            {
                pnlMaxDepth = Mathf.Clamp(TwUIUtil.GetMaxTargetDepth(m_transFixedRoot.gameObject, false) + 1, fixedDlgDepth, int.MaxValue);
                Debuger.Log("[WindowLayerType.Fixed] max depth is " + pnlMaxDepth);
            }
            else if (layerType == DlgLayerType.Special)
            {
                pnlMaxDepth = Mathf.Clamp(TwUIUtil.GetMaxTargetDepth(m_transSpecialRoot.gameObject, false) + 1, specialDlgDepth, int.MaxValue);
                Debuger.Log("[WindowLayerType.Special] max depth is " + pnlMaxDepth);
            }
            else if (layerType == DlgLayerType.BloodText)
            {
                pnlMaxDepth = Mathf.Clamp(TwUIUtil.GetMaxTargetDepth(m_transBloodTextRoot.gameObject, false) + 1, BloodTextDlgDepth, int.MaxValue);
                Debuger.Log("[WindowLayerType.BloodText] max depth is " + pnlMaxDepth);
            }

            // Panels are reassigned only if the dialog's recorded minimum differs. If the returned
            // depth is below pnlMaxDepth, the minimum is pushed past it by the same gap. For
            // example, pnlMaxDepth 121 and a returned value of 115 give a minDepth of 127.
            int maxDepth = pnlMaxDepth;
            if (dialog.minDepth != pnlMaxDepth)
            {
                maxDepth = TwUIUtil.SetTargetMinPanel(dialog.gameObject, pnlMaxDepth);
            }
            
            dialog.minDepth = maxDepth < pnlMaxDepth ? pnlMaxDepth + (pnlMaxDepth - maxDepth) : pnlMaxDepth;

            // Fires after the depths are final, so the handler sees the new panel order.
            if(OnUIPnlDepth!= null)
            OnUIPnlDepth(strDlg);
            

        }

        /// <summary>
        /// 给对话框添加一个半透明的碰撞背景来屏蔽碰撞
        /// </summary>
        void AddColliderBgForDialog(TUIDialog dialog)
        {
            // Only ALPHA_MASK adds a background, built from the dialog's atlas and the config
            // string with id 5000. Every other mode returns without change.
            DlgColliderMode colliderMode = dialog.dialogData.colliderMode;

            if (colliderMode == DlgColliderMode.NONE)
                return;

            if (colliderMode == DlgColliderMode.ALPHA_MASK)
            {
                TwUIUtil.AddColliderBgToTarget(dialog.gameObject, dialog.atlas, TwKVconfig.GetStrById(5000), colliderMode);
            }
        }


        /// <summary>
        /// 真正打开一个对话框
        /// </summary>
        void DoShowDialog(TUIDialog dialog,string strDlg)
        {
            // The dialog is registered before the open animation and the callback run, so
            // FindDialog inside OnOpenDialog already finds it.
            m_currentDlg = dialog;
            dialog.ShowWindow();
            AddColliderBgForDialog(dialog);
            m_dicShownDlg[strDlg] = dialog;
            if (dialog.OpenType != ANIMATION_TYPE.NONE)
            {
                AnimationClip clip = ITwLoader.LoadAsset("animation", "Widget_OpenAni") as AnimationClip;
                dialog.PlayAnimation(clip, "Open");
            }
            if(OnOpenDialog!=null)
            OnOpenDialog(strDlg);
           
        }

        //隐藏显示的面板，
        public void HideUIDlg(bool active = false)
        {
            if (m_transNormalRoot != null)
                m_transNormalRoot.gameObject.SetActive(active);
            if (m_transFixedRoot != null)
                m_transFixedRoot.gameObject.SetActive(active);
            if (m_transPopupRoot != null)
                m_transPopupRoot.gameObject.SetActive(active);
        }

        /// <summary>
        /// Mirror of HideUIDlg with the opposite default, acting on the same three roots.
        /// </summary>
        public void ShowUIDlg(bool active=true)
        {
            if (m_transNormalRoot != null)
                m_transNormalRoot.gameObject.SetActive(active);
            if (m_transFixedRoot != null)
                m_transFixedRoot.gameObject.SetActive(active);
            if (m_transPopupRoot != null)
                m_transPopupRoot.gameObject.SetActive(active);
        }
    }
}
