/*
 * Static facade that forwards script module loading and unloading to the shared TwScript singleton
 * and adds no logic of its own.
 */
using System;
using RalriVik;

namespace TwShell
{   
    public static class ITwScript
    {
        public static void LoadFuncModule(string strAbs, string[] strModule, Action finshHandle = null)
        {
            Singleton<TwScript>.Instance.LoadFuncModule(strAbs, strModule, finshHandle);
        }

        public static void UnInstallModule(string strModule)
        {
            Singleton<TwScript>.Instance.UnInstallModule(strModule);
        }
    }
}
