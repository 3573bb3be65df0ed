/*
 * Drives startup and the per-frame tick for the shell subsystems. Init finds the scene object
 * named GameMain, binds coroutines to it and loads key-value configuration. The completion
 * callback of that load initializes the network, timer, video, script, map pool and audio
 * subsystems, then fires InitFinsh. Start begins asset bundle loading, and Update ticks each
 * subsystem every frame before posting queued events.
 */
using System;
using UnityEngine;
using RalriVik;


namespace TwShell
{
    public enum Event
    {
        InitFinsh,      //初始化完成

    }

	/// <summary>
	/// 需要在unity中实现的流程在这里控制
	/// 
	/// 调用主流程在脚本中执行的位置,场景中游戏的入口
	/// </summary>
    internal class TwRoot : Singleton<TwRoot>
	{
		private const string MAIN_OBJ = "GameMain";
		GameObject m_MainObj = null;

        /// <summary>
        /// 初始化配置
        /// </summary>
        internal void Init()
        {
			m_MainObj = GameObject.Find(MAIN_OBJ);
			
			if (m_MainObj == null)
			{
				Debuger.LogError("can't find 'GameMain' !");
				// Returning here skips configuration loading, so the subsystems are never
				// initialized and InitFinsh never fires.
				return;
			}

            ITwCoroutine.BindCoroutineClass(m_MainObj);

            TwKVconfig.Init(InitSubsystems, true);
			
        }

        private void InitSubsystems()
        {
            // One try block covers every initialization, so a throw skips all the subsystems after
            // the one that failed. InitFinsh is still fired below.
            try
            {
                Singleton<TwNet.TwNetRoot>.Instance.Init();

                Singleton<TwTimer>.Instance.Init();
                Singleton<TwVideo>.Instance.Init();
                Singleton<TwScript>.Instance.Init();

                Singleton<TwMap.TwMapPool>.Instance.Init();

                // Audio is the only subsystem given the main object.
                Singleton<TwAudio>.Instance.Init(m_MainObj);
            }
            catch (Exception e)
            {
                Debug.LogError("-------- TwRoot Init Error: " + e.Message + " ----" + e.StackTrace);
            }

            base.FireEvent((int)Event.InitFinsh, null, false);
        }

		/// <summary>
		/// 用于加载非unity中定义的自定义类，本项目中主要是用于加载在dll中定义的脚本类型
		/// </summary>
        internal void Start()
		{
			ITwLoader.LoadAssetBundles();
        }

		/// <summary>
		/// unity中的stard,update,start方法不能在脚本中实现，只能借用一个movieshell对象来传递事件脚本
		/// </summary>
        internal void Update()
		{
			Singleton<TwNet.TwNetRoot>.Instance.Update();

			Singleton<TwTimer>.Instance.Update();
			Singleton<TwScript>.Instance.Update();
			Singleton<TwMap.TwMapRoot>.Instance.Update();
            Singleton<TwMap.TwMapPool>.Instance.Update();


			Singleton<TwLoader>.Instance.Update();			
			
			TwEventPoster.PostEvent();

            TwEventTracerPoster.PostEvent();
        }
        
        

    }
}
