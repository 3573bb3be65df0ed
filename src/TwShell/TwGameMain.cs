/*
 * Static entry point that receives Unity lifecycle callbacks and event registrations and relays
 * each to the TwRoot, TwLoader or TwTrigger singleton. LateUpdate and FixedUpdate do nothing.
 */
using System;
using UnityEngine;
using RalriVik;

namespace TwShell
{
	//算是脚本的进入唯一中转ShellMain类
	public static class TwGameMain
	{
		/// <summary>
		/// Should run first, because TwRoot.Init locates the GameMain object and starts the
		/// configuration load that leads to subsystem initialization.
		/// </summary>
		public static void Awake()
		{
			Singleton<TwRoot>.Instance.Init();
        }

		public static void Start()
		{
			Singleton<TwRoot>.Instance.Start();
        }

		public static void Update()
		{
			Singleton<TwRoot>.Instance.Update();
        }

		public static void LateUpdate()
		{

        }

		public static void FixedUpdate()
		{

        }

		public static void RegistEvent(int evt, Action<TwEvtArgs> handle)
		{
			Singleton<TwRoot>.Instance.RegistEvent(evt, handle);
        }

		public static void RegistLoaderEvent(int evt, Action<TwEvtArgs> handle)
		{
			Singleton<TwLoader>.Instance.RegistEvent(evt, handle);
        }

        public static void OnTriggerEnterCallBack(GameObject obj1, GameObject obj2)
        {
            Singleton<TwTrigger>.Instance.OnTriggerEnter(obj1, obj2);
        }
    }
}
