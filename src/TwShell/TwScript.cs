/*
 * Loads compiled script modules at runtime and calls into each module's MainClass. A module comes
 * either from raw dll and pdb files in the ScriptDll folder or from text assets inside a loaded
 * asset bundle. It runs either through the CLRSharp interpreter or as a reflected Assembly,
 * depending on TwUtil.bLoadForLSharp. Installing a module calls its static Initialization and
 * records it in dicModule and listModuleName; from then on Update calls the module's Update every
 * frame until UnInstallModule calls Close and drops it. Init must run first, so that the loader's
 * STARTLOAD event triggers loading of the main modules.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalriVik;

using System.Reflection;

namespace TwShell
{
	/// <summary>
	/// dll脚本运行组件
	/// 
	/// 脚本组件,运行System.Reflection程序集，简单来说可以根据运行时动态加载，卸载并执行代码
	/// </summary>
    internal class TwScript : Singleton<TwScript>
	{
		/// <summary>
		/// Loaded in this order when STARTLOAD fires, and uninstalled in reverse order by
		/// UnInstallAllModule.
		/// </summary>
		private string[] m_strMainModules = new string[] {"ScriptBase", "ScriptAdapter", "ScriptMessage" , "ScriptShell"};

		/// <summary>
		/// Installed modules by name. A name present here counts as installed and cannot be
		/// installed again until it is uninstalled.
		/// </summary>
		Dictionary<string, AssemblyType> dicModule = new Dictionary<string, AssemblyType>();
        /// <summary>
        /// Module names in install order, which is the order Update runs them in each frame.
        /// </summary>
        List<string> listModuleName = new List<string>();

		/// <summary>
		/// Module lists waiting for their asset bundle, keyed by bundle name. LoadAssetBundle
		/// consumes an entry and removes it.
		/// </summary>
		Dictionary<string, string[]> dicLoadInfo = new Dictionary<string, string[]>();

        //dll的Assetbundle名
        private const string DLL_ASSETBUNDLE = "dll";

        private bool LSharpMode
        {
            get{ return TwUtil.bLoadForLSharp; }
        }


		/// <summary>
		/// Holds either the CLRSharp type (interpreted mode) or the reflected assembly and type,
		/// depending on the mode at install time.
		/// </summary>
		private class AssemblyType
		{
			public Assembly assembly = null;
			public Type type = null;
            public CLRSharp.ICLRType clrtype = null;
		}

        /// <summary>
        /// Created by the first interpreted install and shared by every interpreted module. Each
        /// CLRSharp method call is invoked with this context.
        /// </summary>
        CLRSharp.ThreadContext context = null;
        CLRSharp.CLRSharp_Environment env = null;


		/// <summary>
		/// Called every frame from TwRoot.Update. A module whose Update throws is logged, and the
		/// remaining modules still run.
		/// </summary>
		internal void Update()
		{
			for (int i = 0; i < listModuleName.Count; i++)
			{
				RunModule(listModuleName[i]);
			}
		}
        /// <summary>
        /// 初始化，注册读取脚本的事件
        /// </summary>
        public void Init()
        {            
            // Nothing loads until TwLoader raises STARTLOAD.
            Singleton<TwLoader>.Instance.RegistEvent(TwEvent.INT_PARAM(TwLoader.TLEvent.STARTLOAD), StartLoadAbs);
        }
        /// <summary>
        /// 开始Load脚本
        /// </summary>
        /// <param name="args"></param>
        public void StartLoadAbs(TwEvtArgs args)
        {
            // Ignores args and loads the main modules from the bundle named dll, or from local
            // files when TwUtil.bLoadForDll is set.
            LoadFuncModule(DLL_ASSETBUNDLE, m_strMainModules);
        }

        /// <summary>
        /// 加载脚本模块使用
        /// </summary>
        /// <param name="strAbs"></param>
        /// <param name="strModules"></param>
        public void LoadFuncModuleFromFiles(string strAbs, string[] strModules, Action finshHandle = null)
        {
            Action callback = null;

            // Starts one coroutine per module and shares one counting callback among them, so
            // finshHandle runs once, after the last coroutine ends, whether or not each install
            // succeeded. Example: three modules give sumLoad 3, and the handler runs when curLoad
            // reaches 3. With an empty array no coroutine starts and finshHandle is never called.
            int sumLoad = strModules.Length;
            int curLoad = 0;
            foreach (string strModule in strModules)
            {
                // The closure is built once, for the first module, so every coroutine increments
                // the same captured curLoad.
                if (callback == null)
                {
                    callback = () =>
                    {
                        curLoad++;
                        if (curLoad >= sumLoad)
                        {
                            if (finshHandle != null)
                            {
                                finshHandle();
                            }
                        }
                    };
                }

                ITwCoroutine.RunCouroutine(LoadModuleFiles(strModule, callback));
            }
        }


        /// <summary>
        /// 加载单个脚本模块
        /// </summary>
        /// <param name="strModule">模块名</param>
        /// <param name="finshHandle">完成回调</param>
        /// <returns></returns>
        private IEnumerator LoadModuleFiles(string strModule, System.Action finshHandle = null)
        {
            // Reads ScriptDll/<module>.dll.bytes and .pdb.bytes under Application.dataPath through
            // file URLs. The pdb request starts only after the dll request has completed.
            string path = "file://";
            string mUrlDll = path + Application.dataPath + "/ScriptDll/" + strModule + ".dll.bytes";
            WWW wwwdll = new WWW(mUrlDll);

            Debug.Log("TwLoader:" + mUrlDll);
            yield return wwwdll;

            string mUrlPdb = path + Application.dataPath + "/ScriptDll/" + strModule + ".pdb.bytes";
            WWW wwwpdb = new WWW(mUrlPdb);

            Debug.Log("TwLoader: " + mUrlPdb);
            yield return wwwpdb;

            // If either request failed, both errors are logged and nothing is installed. The
            // completion callback below still runs, so the caller's count still advances.
            if (!string.IsNullOrEmpty(wwwdll.error) || !string.IsNullOrEmpty(wwwpdb.error))
            {
                Debug.Log(wwwdll.error + " " + wwwpdb.error);
            }
            else
            {
                InstallModule(strModule,wwwdll.bytes,wwwpdb.bytes);
            }
            wwwdll.Dispose();
            wwwpdb.Dispose();


            if (finshHandle != null)
            {
                finshHandle();
            }
        }

        /// <summary>
        /// Installs from raw bytes and runs the static Initialization of &lt;module&gt;.MainClass.
        /// A second install of the same name is refused with a log.
        /// </summary>
        private void InstallModule(string strModule, byte[] dllbytes, byte[] pdbbytes)
        {
            if (IsInstallModule(strModule))
            {
                Debug.LogError("Has Install Module " + strModule);
                return;
            }

            string strDll = strModule + ".dll.bytes";

            System.IO.MemoryStream msDll = new System.IO.MemoryStream(dllbytes);
            System.IO.MemoryStream msPdb = new System.IO.MemoryStream(pdbbytes);

            if (msDll == null || msPdb == null)
            {
                Debug.LogError("msDll or msPdb is null");
                return;
            }
            string strClass = strModule + ".MainClass";

            // Interpreted path: every module loads into one shared environment, and the three UI
            // cross-bindings are registered on each install.
            if (LSharpMode)
            {
                if (env == null)
                {
                    env = new CLRSharp.CLRSharp_Environment(new Logger());
                }
                env.LoadModule(msDll, msPdb, null);

                env.RegCrossBind(new TwUI.TwListItemCrossBind());
                env.RegCrossBind(new TwUI.TwGridItemCrossBind());
                env.RegCrossBind(new TwUI.TwPageItemCrossBind());

                if (context == null)
                {
                    context = new CLRSharp.ThreadContext(env);
                }
                CLRSharp.ICLRType type = env.GetType(strClass);
                // If Initialization throws, the error is logged and the module is still recorded
                // as installed, so it is updated every frame afterwards.
                try
                {
                    CLRSharp.IMethod method = type.GetMethod("Initialization", null);
                    method.Invoke(context, null, null);

                }
                catch (Exception e)
                {                    
                    TwAssert.CatchException(e.Message);
                }


                dicModule.Add(strModule, new AssemblyType() { clrtype = type });
                Debug.Log("Module " + strModule + " added!");

                // Keeps listModuleName free of repeated names.
                if (!listModuleName.Contains(strModule))
                {
                    listModuleName.Add(strModule);
                }
            }
            else
            {
                // Reflection path: the assembly is loaded from the dll bytes alone, and the pdb
                // stream is not used.
                Assembly module = Assembly.Load(dllbytes);
                Debug.Log("LoadModule " + strDll + " done.");
                Debug.Log("ClassName: " + strClass);

                Type moduletype = module.GetType(strClass);
                Debug.Log("Module type: " + moduletype);

                // As in the interpreted path, a throw here is logged and the module is still
                // recorded below.
                try
                {
                    MethodInfo myMethodInfo = moduletype.GetMethod("Initialization");
                    myMethodInfo.Invoke(null, null);
                }
                catch (System.Exception e)
                {
                    TwAssert.CatchException(e.Message);
                }

                dicModule.Add(strModule, new AssemblyType() { assembly = module, type = moduletype });
                Debug.Log("Module " + strModule + " added!");

                if (!listModuleName.Contains(strModule))
                {
                    listModuleName.Add(strModule);
                }
            }
        }

        public void LoadFuncModule(string strAbs, string[] strModules, Action finshHandle = null)
        {

            // With bLoadForDll set, modules come from local files, strAbs is replaced by the dll
            // bundle name, and finshHandle runs only after all file loads finish.
            if (TwUtil.bLoadForDll)
            {
                
                LoadFuncModuleFromFiles(DLL_ASSETBUNDLE, strModules, finshHandle);
                return;
            }
            
            AssetBundle curAB = TwLoader.Instance.GetAssetBundle(strAbs);

            // If the bundle is already available and a pending list exists for it, the given
            // modules are installed from it directly and the method returns without calling
            // finshHandle. The pending entry is left in place.
            if (dicLoadInfo.ContainsKey(strAbs) && curAB)
            {
                foreach (string strModule in strModules)
                {
                    InstallModule(strModule, curAB);
                }

                return;
            }
            else
            {
                // An empty module list returns here without calling finshHandle.
                if (strModules.Length <= 0)
                {
                    return;
                }
                dicLoadInfo.Add(strAbs, strModules);
                // Installs the list at once from curAB and removes the pending entry. If curAB is
                // null, each install logs 'bundle is nil', and the entry is still removed.
                LoadAssetBundle(strAbs, curAB);
            }

            // Reached only on the path that records and installs the list, and runs right after
            // that synchronous install.
            if (finshHandle != null)
            {
                finshHandle();
            }
        }


		private void LoadAssetBundle(string str, AssetBundle bundle)
		{
			if (dicLoadInfo.ContainsKey(str))
			{
				foreach (string strModule in dicLoadInfo[str])
				{
					InstallModule(strModule, bundle);
				}
                dicLoadInfo.Remove(str);
			}
        }


		private void InstallModule(string strModule, AssetBundle ab)
		{
			if (ab == null)
			{
                Debug.LogError("bundle is nil");
				return;
			}

			if (IsInstallModule(strModule))
			{                
				Debug.LogError("Has Install Module " + strModule);
				return;
			}

			// Looks up the module's dll, pdb and mdb text assets by name. The dll is always
			// required; the mdb is required only on iPhone, and the pdb on every other platform.
			string strDll = strModule + ".dll.bytes";
			string strPdb = strModule + ".pdb.bytes";
            string strMdb = strModule + ".dll.mdb.bytes";

			TextAsset dll = ab.LoadAsset(strDll) as TextAsset;
			TextAsset pdb = ab.LoadAsset(strPdb) as TextAsset;
            TextAsset mdb = ab.LoadAsset(strMdb) as TextAsset;
		
            if (dll == null)
            {
                Debug.LogError("strDll or strPdb is null, " + strModule);
                return;
            }
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(mdb == null)
                {
                    Debug.LogError("strDll or strMdb is null, " + strModule);
                    return;
                }   
            }
            else
            {
                if(pdb == null)
                {
                    Debug.LogError("strDll or strPdb is null, " + strModule);
                    return;
                }
            }

			string strClass = strModule + ".MainClass";

            if (LSharpMode)
            {
                if (env == null)
                {
                    env = new CLRSharp.CLRSharp_Environment(new Logger());
                }
                System.IO.MemoryStream msDll = new System.IO.MemoryStream(dll.bytes);
                System.IO.MemoryStream msPdb = null;

                // The symbol stream comes from the mdb asset on iPhone and from the pdb asset
                // elsewhere, matching the checks above.
                if(Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    msPdb = new System.IO.MemoryStream(mdb.bytes);
                }
                else
                {
                    msPdb = new System.IO.MemoryStream(pdb.bytes);
                }


                if (msDll == null || msPdb == null)
                {
                    Debug.LogError("msDll or msPdb is null");
                    return;
                }
                env.LoadModule(msDll, msPdb, null);

                env.RegCrossBind(new TwUI.TwListItemCrossBind());
                env.RegCrossBind(new TwUI.TwGridItemCrossBind());
                env.RegCrossBind(new TwUI.TwPageItemCrossBind());

                Debug.Log("a.LoadModule Lsharp " + strDll + " done.");

                if (context == null)
                {
                    context = new CLRSharp.ThreadContext(env);
                }
                CLRSharp.ICLRType type = env.GetType(strClass);
                try
                {
                    CLRSharp.IMethod method = type.GetMethod("Initialization", null);
                    method.Invoke(context, null, null);

                }
                catch (Exception e)
                {

                    TwAssert.CatchException(e.Message);
                }
                dicModule.Add(strModule, new AssemblyType() { clrtype = type });

                if (!listModuleName.Contains(strModule))
                {
                    listModuleName.Add(strModule);
                }
            }
            else
            {
                // Unlike the byte-array install, this path records the module before
                // Initialization runs, and a type without Initialization is skipped instead of
                // invoked.
                Assembly module = Assembly.Load(dll.bytes);
                Debug.Log("b.LoadModule " + strDll + " done.");

                Type moduletype = module.GetType(strClass);

                dicModule.Add(strModule, new AssemblyType() { assembly = module, type = moduletype });
                Debug.Log("Module type: " + moduletype);

                try
                {
                    MethodInfo myMethodInfo = moduletype.GetMethod("Initialization");
                    
                    if(myMethodInfo != null)
                        myMethodInfo.Invoke(null, null);
                }
                catch (System.Exception e)
                {
                    TwAssert.CatchException(e.Message + " --" + e.StackTrace+ " ---"+ (e.InnerException != null ? e.InnerException.Message : ""));
                }
                
                if (!listModuleName.Contains(strModule))
                {
                    listModuleName.Add(strModule);
                }
            }
		}

        private bool IsInstallModule(string strModule)
        {
            return dicModule.ContainsKey(strModule);
        }

		/// <summary>
		/// Calls the module's static Close if it has one, then removes the module from both
		/// collections. If Close throws, the catch skips the removals, so the module stays
		/// installed and keeps getting Update calls. The closing log is written at error level even
		/// on success.
		/// </summary>
		public void UnInstallModule(string strModule)
		{
			if (!IsInstallModule(strModule))
			{
				Debug.LogError("Can't Find Module " + strModule);
				return;
			}

			try
			{
                if (LSharpMode)
                {
                    CLRSharp.IMethod myMethodInfo = dicModule[strModule].clrtype.GetMethod("Close", null);
                    if (myMethodInfo != null)
                        myMethodInfo.Invoke(context, null, null);
                }
                else
                {
                    MethodInfo myMethodInfo = dicModule[strModule].type.GetMethod("Close");
                    if (myMethodInfo != null)
                        myMethodInfo.Invoke(null, null);
                }

                dicModule.Remove(strModule);
                listModuleName.Remove(strModule);

                
                
			}
            catch (System.Exception e)
            {
                TwAssert.CatchException(e.Message);
            }

            Debug.LogError("UnInstall Module " + strModule + " done.");
		}

		/// <summary>
		/// Uninstalls only the main modules, last to first. Example: with four names, i runs from 4
		/// down to 1, so ScriptShell goes first and ScriptBase last. Modules loaded by other calls
		/// stay installed, and a name that is not installed only logs an error.
		/// </summary>
		public void UnInstallAllModule( )
		{
			
			int nLen = m_strMainModules.Length;
			
			for (int i = nLen; i > 0; i--)
			{
				UnInstallModule(m_strMainModules[i - 1]);
			}
		}

		/// <summary>
		/// Looks up Update on every call and invokes it only if it exists. An exception is logged,
		/// and the frame continues.
		/// </summary>
		private void RunModule(string strModule)
		{
			if (!IsInstallModule(strModule))
			{
				Debug.LogError("Can't Find Module " + strModule);
				return;
			}

			try
			{
                if (LSharpMode)
                {
                    CLRSharp.IMethod myMethodInfo = dicModule[strModule].clrtype.GetMethod("Update", null);
                    if (myMethodInfo != null)
                        myMethodInfo.Invoke(context, null, null);
                }
                else
                {
                    MethodInfo myMethodInfo = dicModule[strModule].type.GetMethod("Update");
                    if (myMethodInfo != null)
                        myMethodInfo.Invoke(null, null);
                }
			}
            catch (System.Exception e)
            {
                TwAssert.CatchException(e.Message);
                
            }
		}

        /// <summary>
        /// Routes CLRSharp log output to the Unity console. Errors are also passed to
        /// TwAssert.CatchException.
        /// </summary>
        public class Logger : CLRSharp.ICLRSharp_Logger
        {
            public void Log(string str)
            {
                Debug.Log(str);
            }
            public void Log_Error(string str)
            {
                Debug.LogError(str);

                TwAssert.CatchException(str);
            }
            public void Log_Warning(string str)
            {
                Debug.LogWarning(str);
            }
        }
        
    }
}
