/*
 * Drives the update screen: it loads the dialog prefab under a new NGUI root, reads the packaged
 * version, then asks UpdateMgr to check the configured server and turns each status callback into
 * tip and progress text. If an update exists, a dialog shows its total compressed size; accepting
 * starts the download, while cancelling or finishing calls onFinshHandle after a short delay.
 * Later, loader events from TwGameMain update the same labels until scripts finish, when the
 * screen is torn down and onLoadFinshHandle runs. Debug builds skip both the update and the loader
 * display.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using RalriVik;
using TwShell;

public class UpdateUI : MonoBehaviour {
	public UILabel m_LbTipsText;
	public UILabel m_LbProgressText;
	public UILabel m_LbUpInfo;
	
	public GameObject m_DialogPanel;
	public UILabel m_LbDialogTipsText;

	/// <summary>
	/// Gate for OnUpdateFinsh: set by the paths that end the check and cleared when OnUpdateFinsh
	/// runs, so completion fires once per setting.
	/// </summary>
	private bool isCheckedFinsh = false;
	public Action<bool,Action> onFinshHandle;
	public Action onLoadFinshHandle;

	private static UpdateUI _Instance = null;
	/// <summary>
	/// Builds a constrained 640x960 NGUI root on first use and parents the dialog under it, so
	/// closing destroys the whole root.
	/// </summary>
	public static UpdateUI Instance{
		get{
			if(!_Instance){
				Transform root = NGUITools.CreateUI(false).transform;
				UIRoot uiroot = root.GetComponent<UIRoot>();
				uiroot.scalingStyle = UIRoot.Scaling.Constrained;
				uiroot.manualHeight = 960;
				uiroot.manualWidth = 640;
				uiroot.fitWidth = true;
				uiroot.fitHeight = false;
				GameObject obj = null;
				if(!TwUtil.IsDebug && Application.platform == RuntimePlatform.Android){
					var persistentDataPath = Application.persistentDataPath + "/";
					var fileName = "update";
					var steamsDataPath = Application.platform == RuntimePlatform.Android ? Application.dataPath + "!assets/" :  Application.streamingAssetsPath + "/";
					var finalPath = persistentDataPath + fileName;
					// A copy of the bundle in persistentDataPath takes precedence over the one
					// packaged with the app.
					if(!File.Exists(finalPath))
					{
						finalPath = steamsDataPath + fileName;
					}
					AssetBundle asb = AssetBundle.CreateFromFile(finalPath);
					obj = (GameObject)asb.LoadAsset("DlgUpdate.prefab"); 
				}
				else{
					obj = (GameObject)Resources.Load("Update/DlgUpdate");
				}
				_Instance = NGUITools.AddChild(root.gameObject,obj).GetComponent<UpdateUI>();
			}
			return _Instance;
		}
	}
	
	/// <summary>
	/// In debug builds the handle is called at once with a callback that closes the screen;
	/// otherwise the update flow starts.
	/// </summary>
	public static void OnUpdateChecked(Action<bool,Action> handle){
		if(TwUtil.IsDebug){
			UpdateUI ins = UpdateUI.Instance;
			if(null != handle) handle(true,()=>{ OnClose();});
		}
		else{
			ITwCoroutine.BindCoroutineClass(UpdateUI.Instance.gameObject);
			UpdateUI.Instance.onFinshHandle = handle;
			UpdateUI.Instance.onBeginUpdate();
		}
	}

	public static void OnClose(){
		if(Instance){
			Destroy(Instance.transform.parent.gameObject);
		}
	}

	private string tipsText{
		set{ 
			m_LbTipsText.text = value;
		}
	}

	private string progressText{
		set{
			m_LbProgressText.text = value;
		}
	}

	void Awake () {
	}

	void Start(){
		m_DialogPanel.gameObject.SetActive(false);
		// Forces compressed downloads and routes download progress to this screen.
		UpdateMgr.bCompress = true;
		UpdateMgr.getInstance().onProgress = onProgress;
	}

	/// <summary>
	/// While true, Update redraws decompression progress every frame from insize and outsize, which
	/// OnDecPackAssetBundle sets.
	/// </summary>
	private bool bDecompressPack = false;
	private long insize;
	private long outsize;

	void Update(){
		if(bDecompressPack){
			tipsText = TwKVconfig.GetStrById(1300);
			// The float cast avoids integer division: 250 of 1000 gives 25%.
			progressText = (int)((float)insize / outsize * 100) + "%";
		}
	}

	public void OnLoadStart(Action handle){
		if(TwUtil.IsDebug){
			handle();
		}
		else{
			onLoadFinshHandle = handle;
			// bRegist is static, so the loader events are registered once even if the screen is
			// recreated.
			if(!bRegist){
				bRegist = true;
				TwGameMain.RegistLoaderEvent(TwLoadStatus.加载资源开始,OnLoadAbsStart);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.加载资源结束,OnLoadAbsOver);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.加载脚本开始,OnLoadScript);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.加载脚本结束,OnLoadScriptOver);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.加密资源文件进度,OnLoadEncAssetBundle);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.打包加载资源文件进度,OnBuildPackAssetBundle);
				TwGameMain.RegistLoaderEvent(TwLoadStatus.解密资源文件,OnDecPackAssetBundle);
			}
			
		}
	}
	
	private void OnLoadEncAssetBundle(TwEvtArgs obj){
		tipsText = TwKVconfig.GetStrById(1301);
		// m_sender is unboxed as a float fraction, e.g. 0.37 shows 37%.
		progressText = (int)((float)obj.m_sender * 100) + "%";
	}
	
	private void OnBuildPackAssetBundle(TwEvtArgs obj){
		bDecompressPack = false;
		int[] infos = (int[])obj.m_sender ;
		tipsText = TwKVconfig.GetStrById(1302);
		// infos holds done and total counts, e.g. 3 of 12 shows 25%.
		progressText = (int)((float)infos[0] / infos[1] * 100) + "%";
	}
	
	private void OnDecPackAssetBundle(TwEvtArgs obj){
		bDecompressPack = true;
		long[] infos = (long[])obj.m_sender ;
		insize = infos[0];
		outsize = infos[1];
	}
	
	private void OnLoadAbsStart(TwEvtArgs evt){
		tipsText = TwKVconfig.GetStrById(1303);
		progressText = string.Empty;
	}
	
	private void OnLoadAbsOver(TwEvtArgs evt){
		tipsText = TwKVconfig.GetStrById(1304);
		progressText = string.Empty;
	}
	
	private void OnLoadScript(TwEvtArgs obj){
		bDecompressPack = false;
		tipsText = TwKVconfig.GetStrById(1305);
		progressText = string.Empty;
	}
	
	private void OnLoadScriptOver(TwEvtArgs evt){
		tipsText = TwKVconfig.GetStrById(1306);
		progressText = string.Empty;
		StartCoroutine(onLoadingFinsh());
	}
	
	/// <summary>
	/// Hides the game window root, limits the screen camera to one layer, waits a second, then
	/// restores the window, destroys the screen root and runs onLoadFinshHandle; Destroy takes
	/// effect at frame end, so the handler still runs.
	/// </summary>
	IEnumerator onLoadingFinsh(){
		GameObject gameui = GameObject.Find ("UINormalWindowRoot");
		if(gameui) gameui.SetActive(false);
		Transform myparent = UpdateUI.Instance.transform.parent;
		myparent.GetComponentInChildren<Camera>().cullingMask = 1 << 5;
		yield return new WaitForSeconds(1);
		if(gameui) gameui.SetActive(true);
		Destroy(myparent.gameObject);
		onLoadFinshHandle();
	}

	private static bool bRegist = false;

	private void onBeginUpdate(){
		StartCoroutine(LoadConfigJuge());
	}

	/// <summary>
	/// Waits briefly and initialises the config, then reads the server URL from a config entry
	/// chosen by platform and starts the check.
	/// </summary>
	IEnumerator LoadConfigJuge(){
		yield return new WaitForSeconds(0.2f);
		TwKVconfig.Init(()=>{
			var pt = Application.platform;
			int strid = pt == RuntimePlatform.Android ? 80 : pt == RuntimePlatform.IPhonePlayer ? 81 : 82;
			string url = TwKVconfig.GetStrById(strid);
			StartCoroutine(OnStartChecked(url));
		}, true);
	}

	void onProgress(float progress){
		tipsText = TwKVconfig.GetStrById(1307);
		// progress is a 0 to 1 fraction, so 0.42 shows as 42, alongside the current file and its
		// index out of the total.
		progressText = TwKVconfig.GetStrById(1308,UpdateMgr.getInstance().currFile.file,(int)(progress * 100),UpdateMgr.getInstance().downloadIndex,UpdateMgr.getInstance().sumFiles);
	}

	/// <summary>
	/// Loads version.txt packaged in streaming assets; if its code is above the stored one, that
	/// version is stored and the persistent fdb folder and config files are cleared. A read error
	/// is shown, but the server check still proceeds.
	/// </summary>
	IEnumerator OnStartChecked(string url){
		WWW www1 = new WWW(UpdateMgr.GetWWWStreamingPath("/version.txt"));
		yield return www1;
		if(!string.IsNullOrEmpty(www1.error)){
			tipsText = www1.error;
		}
		else{
			var vs = www1.text.Split('|');
			var version = 0;
			if(int.TryParse(vs[0],out version) && version > UpdateMgr.clientCode){
				UpdateMgr.clientCode = version;
				UpdateMgr.clientVersion = vs[1];
				string path = Application.persistentDataPath + "/fdb";
				if(Directory.Exists(path)){
					Directory.Delete(path,true);
				}
				TwKVconfig.ClearFiles();
			}
		}
		
		// Ensures a trailing slash because UpdateMgr appends relative paths such as version.txt
		// directly.
		UpdateMgr.serverUrl = url[url.Length-1] == '/' ? url : url + '/';
		Log(UpdateMgr.serverUrl);
		onUpdateChecked();
	}

	/// <summary>
	/// After one second, fills the info label from readme.txt and calls onFinshHandle(true, null);
	/// the dialog is hidden at once.
	/// </summary>
	public void OnUpdateFinsh(){
		if(isCheckedFinsh){
			isCheckedFinsh = false;
			WaitTime(1f,()=>{
				if(m_LbUpInfo){
					var path = UpdateMgr.GetFilePath("readme.txt");
					if(File.Exists(path))
						m_LbUpInfo.text = File.ReadAllText(path);
					else
						m_LbUpInfo.text = "未找到readme.txt " + path;
				}
				if(null != onFinshHandle) onFinshHandle(true,null);
			});
			m_DialogPanel.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// The result arrives through the handler set in onUpdateChecked.
	/// </summary>
	public void OnClickUpdate(){
		UpdateMgr.getInstance().onUpdate();
		m_DialogPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Skips the update and finishes with the current files.
	/// </summary>
	public void OnClickCancel(){
		isCheckedFinsh = true;
		OnUpdateFinsh();
	}

	public void onUpdateChecked(){
		tipsText = TwKVconfig.GetStrById(1309);
		progressText = string.Empty;
		// Any non-empty error stops here before the switch, so a failed download marks the check
		// finished, and the 更新失败 call that follows with a null error can then run OnUpdateFinsh.
		UpdateMgr.getInstance().onChecked((st,error)=>{
			if(!string.IsNullOrEmpty(error)){
				tipsText = TwKVconfig.GetStrById(1310);
				progressText = error;
				isCheckedFinsh = true;
				return;
			}
			switch(st){
			case eUpdateStatus.检查更新:
				if(UpdateMgr.getInstance().checkUpdate){
					tipsText = TwKVconfig.GetStrById(1311);
					// The summed sizecmp values are the size shown to the user; entries that gave
					// none count as 0.
					var filessize = UpdateMgr.getInstance().updateFiles.Sum((p)=>{return p.sizecmp;});
					m_LbDialogTipsText.text = TwKVconfig.GetStrById(1312,UpdateMgr.getInstance().serverVersion,GetFileSizeFormat(filessize));
					m_DialogPanel.gameObject.SetActive(true);
				}
				else{
					tipsText = TwKVconfig.GetStrById(1313);
					isCheckedFinsh = true;
					OnUpdateFinsh();
				}
				break;
			case eUpdateStatus.获取版本差异:
				tipsText = TwKVconfig.GetStrById(1314);
				break;
			case eUpdateStatus.下载新文件:
				onProgress(0);
				break;
			case eUpdateStatus.下载文件结束:
				tipsText = TwKVconfig.GetStrById(1315);
				progressText = TwKVconfig.GetStrById(1316, UpdateMgr.getInstance().currFile.file,UpdateMgr.getInstance().downloadIndex,UpdateMgr.getInstance().sumFiles);
				break;
			case eUpdateStatus.更新失败:
				tipsText = TwKVconfig.GetStrById(1317);
				progressText = UpdateMgr.getInstance().www.error;
				OnUpdateFinsh();
				break;
			case eUpdateStatus.更新完成:
				tipsText = TwKVconfig.GetStrById(1318);
				progressText = string.Empty;
				isCheckedFinsh = true;
				OnUpdateFinsh();
				break;
			}
		});
	}

	string GetFileSizeFormat(long bytes){
		if(bytes == 0) return "0 Byte";
		int k = 1000;
		string[] sizes = new string[]{"Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB"};
		// i is the power of 1000 to use: 1,500,000 bytes gives a log ratio of about 2.06, so i is
		// 2 and the text is 1.50MB.
		var i = System.Math.Floor(System.Math.Log(bytes) / System.Math.Log(k));
		return (bytes / System.Math.Pow(k, i)).ToString("0.00") + string.Empty + sizes[(int)i];
	}

	/// <summary>
	/// Runs handle after the given seconds as a coroutine on this object, so destroying the object
	/// first stops it.
	/// </summary>
	void WaitTime(float time,Action handle){
		StartCoroutine(OnWaitTime(time,handle));
	}

	IEnumerator OnWaitTime(float time,Action handle){
		yield return new WaitForSeconds(time);
		handle();
	}

	private static void Log(params string[] strs){
		Debug.Log(string.Concat(strs));
	}
}
