/*
 * Checks a server for a newer client version and downloads the files it lists as changed into
 * persistent storage. CheckUpdate or onChecked reads version.txt, then fetches change/N.txt for
 * every version code above the stored one and merges their entries into updateFiles. onUpdate then
 * downloads each entry, optionally decompresses it and verifies its MD5. Only after every file
 * succeeds does it save the server version into PlayerPrefs. Results reach the caller through one
 * status callback, while Update reports per-frame download progress from the shared www request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;

public class UpdateMgr : MonoBehaviour {
	private static UpdateMgr _instance;
	public static bool bCompress = false;
	public Action<eUpdateStatus,string> onUpdateHandler;
	/// <summary>
	/// Called internally instead of onUpdateHandler; it reads that field at call time, so a null
	/// handler is tolerated and replacing the field redirects later callbacks.
	/// </summary>
	private Action<eUpdateStatus,string> _onUpdateHandler;
	public Action<float> onProgress;
	/// <summary>
	/// True only while a file download is being awaited, so Update never reads www between
	/// downloads.
	/// </summary>
	private bool bDownloadFile;

	public static string VersionCodePrefs = "client_version_code";
	public static string VersionPrefs = "client_version";
	public List<CUpdateFileInfo> updateFiles = new List<CUpdateFileInfo>();

	public static string serverUrl = "file:///E:/Projects/MyDocs/UpdateChecked/updateChecked/updateChecked/bin/Debug/";

	/// <summary>
	/// Shared by the change-list fetches and the file downloads; UpdateUI reads its error after a
	/// failure.
	/// </summary>
	public WWW www { get; set; }
	public CUpdateFileInfo currFile { get;set; }
	public bool checkUpdate { get; set; }
	public int serverVCode {get; set; }
	public string serverVersion { get; set; }
	/// <summary>
	/// 1-based index of the file being downloaded; it equals sumFiles once the loop completes.
	/// </summary>
	public int downloadIndex { get; set; }
	public int sumFiles { get; set; }

	public static UpdateMgr getInstance(){
		if(null == _instance){
			GameObject obj = new GameObject("update",typeof(UpdateMgr));
			_instance = obj.GetComponent<UpdateMgr>();
		}
		return _instance;
	}

	/// <summary>
	/// PlayerPrefs.GetInt yields 0 when the key is absent, so a fresh install fetches change lists
	/// starting at 1.txt.
	/// </summary>
	public static int clientCode {
		get { return PlayerPrefs.GetInt(VersionCodePrefs); }
		set { PlayerPrefs.SetInt(VersionCodePrefs,value); }
	}

	public static string clientVersion {
		get {
			return PlayerPrefs.GetString(VersionPrefs);
		}
		set {
			PlayerPrefs.SetString(VersionPrefs, value);
		}
	}

	void Update(){
		if(bDownloadFile && null != onProgress) onProgress(www.progress);
	}

	public static void CheckUpdate(Action<eUpdateStatus,string> updatehandler){
		getInstance().onChecked(updatehandler);
	}

	public void onChecked(Action<eUpdateStatus,string> updatehandler){
		onUpdateHandler = updatehandler;
		_onUpdateHandler = (status,error) => {
			if(null != onUpdateHandler){
				onUpdateHandler(status,error);
			}
		};
		StartCoroutine(onChecked());
	}

	IEnumerator onChecked(){
		WWW www = new WWW(serverUrl + "version.txt");
		yield return www;
		if(!string.IsNullOrEmpty(www.error) || www.text.Length > 100){
			_onUpdateHandler(eUpdateStatus.检查更新,www.error);
			yield break;
		}

		// Expected as code|version, e.g. "5|1.0.5" gives serverVCode 5 and serverVersion "1.0.5";
		// an unparsable code leaves 0.
		string[] text = www.text.Split('|');
		int ver = 0;
		int.TryParse(text[0],out ver);
		serverVersion = text[1];
		serverVCode = ver;
		checkUpdate = false;
		if(serverVCode > clientCode) checkUpdate = true;

		updateFiles.Clear();
		// With a stored code of 3 and a server code of 5, change/4.txt and change/5.txt are
		// fetched in that order.
		var vi = UpdateMgr.clientCode + 1;
		while(vi <= serverVCode){
			this.www = new WWW(serverUrl + "change/" + vi + ".txt");
			while(!this.www.isDone){
				yield return 0;
			}
			if(!string.IsNullOrEmpty(this.www.error)){
				_onUpdateHandler(eUpdateStatus.获取版本差异,this.www.error);
				yield break;
			}
			else{
				_onUpdateHandler(eUpdateStatus.获取版本差异,null);
				// Line breaks and commas both separate entries; each entry is
				// file|md5[|size[|sizecmp]], and pieces without '|' are skipped.
				string strChange = this.www.text.Replace("\r\n",",");
				string[] strChanges = strChange.Split(',');
				foreach(var str in strChanges){
					if(str.Contains("|")){
						var infos = str.Split('|');
						var filename = infos[0];
						var md5 = infos[1];
						long size = 0;
						long sizecmp = 0;
						if(infos.Length > 2)long.TryParse(infos[2],out size);
						if(infos.Length > 3)long.TryParse(infos[3],out sizecmp);
						// Paths resolving outside persistentDataPath are dropped, and only the
						// first entry seen for a given file is kept across all change lists.
						if(IsUnderPersistentPath(filename) && updateFiles.Count(p=>p.file == filename) <= 0){
							updateFiles.Add(new CUpdateFileInfo{ file = filename ,md5 = md5 , size = size, sizecmp = sizecmp});
						}
					}
				}
			}
			vi++;
		}
		// Reached only after every change list loads; checkUpdate tells the listener whether the
		// server is newer.
		_onUpdateHandler(eUpdateStatus.检查更新,null);
	}

	public void onUpdate(){
		StartCoroutine(onUpdateC());
	}

	/// <summary>
	/// Downloads updateFiles one by one; any failure reports 下载文件结束 with the error, then 更新失败, and
	/// stops without touching the stored version.
	/// </summary>
	IEnumerator onUpdateC(){
		downloadIndex = 0;
		sumFiles = updateFiles.Count;
		foreach(CUpdateFileInfo down in updateFiles){
			downloadIndex++;
			currFile = down;
			_onUpdateHandler(eUpdateStatus.下载新文件,null);
			string url = serverUrl + "files/" + currFile.file;
			if(bCompress) url = serverUrl + "rars/" + currFile.file + ".zip";
			www = new WWW(url);
			bDownloadFile = true;
			yield return www;
			bDownloadFile = false;
			if(!string.IsNullOrEmpty(www.error)){
				_onUpdateHandler(eUpdateStatus.下载文件结束,www.error);
				_onUpdateHandler(eUpdateStatus.更新失败,null);
				yield break;
			}
			string savepath = GetFilePath(down.file);
			string dirpath = Path.GetDirectoryName(savepath);
			if(!Directory.Exists(dirpath)) Directory.CreateDirectory(dirpath);
			string error = null;
			try{
				if(bCompress){
					UnCompressFile(www.bytes,savepath);
				}
				else{
					XCommon.SaveFile(www.bytes,savepath);
				}
				// The hash is taken from the written file, so with bCompress it checks the
				// decompressed result; hex case is ignored.
				if(!string.Equals(XCommon.MD5.MD5File(savepath),down.md5,StringComparison.OrdinalIgnoreCase)) error = "MD5 mismatch: " + down.file;
			}
			catch(Exception e){
				error = e.Message;
			}
			if(null != error){
				// A partly written or mismatching file is removed so it is not left in place.
				File.Delete(savepath);
				_onUpdateHandler(eUpdateStatus.下载文件结束,error);
				_onUpdateHandler(eUpdateStatus.更新失败,null);
				yield break;
			}
			_onUpdateHandler(eUpdateStatus.下载文件结束,null);
		}

		//更新工作
		if(downloadIndex >= sumFiles){
			clientCode = serverVCode;
			clientVersion = serverVersion;
			
			_onUpdateHandler(eUpdateStatus.更新完成,null);
		}
	}


	/// <summary>
	/// Resolves the target path and requires it to start with persistentDataPath plus a separator;
	/// names like "../x", or paths whose resolution throws, return false.
	/// </summary>
	private static bool IsUnderPersistentPath(string file){
		if(string.IsNullOrEmpty(file)) return false;
		try{
			string root = Path.GetFullPath(Application.persistentDataPath);
			// Without the trailing separator, a sibling folder whose name merely begins with the
			// root's name would pass the prefix test.
			if(!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(GetFilePath(file));
			return full.StartsWith(root, StringComparison.Ordinal);
		}
		catch(Exception){
			return false;
		}
	}

	void UnCompressFile(byte[] data,string savepath){
		XCommon.ZIP.DecompressFileLZMA(data,savepath);
	}

	public static string GetWWWStreamingPath(string path){
		path = path.Replace(Application.streamingAssetsPath,string.Empty);
		string finalPath = string.Empty;
		switch(Application.platform){
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
			finalPath = "file:///" + Application.streamingAssetsPath + path;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			finalPath = Application.streamingAssetsPath + path;
			break;
		case RuntimePlatform.Android:
			finalPath = "jar:file://" + Application.dataPath + "!/assets" + path ;
			break;
		}
		return finalPath;
	}

	/// <summary>
	/// Every platform yields persistentDataPath + "/" + path, e.g. "a/b.txt" becomes
	/// &lt;persistentDataPath&gt;/a/b.txt.
	/// </summary>
	public static string GetFilePath(string path){
		path = "/" + path;
		string finalPath = Application.dataPath;
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
			finalPath = Application.persistentDataPath + path;
		else
			finalPath = Application.persistentDataPath + path;
		return finalPath;
	}

}
