/*
 * Runs coroutines on a single TwCoroutine component that BindCoroutineClass adds to a given
 * object. Until that binding happens, starting a coroutine returns null and stopping does nothing.
 */
using System.Collections;
using System.Collections.Generic;

namespace RalriVik
{
    public static class ITwCoroutine
    {
        /// <summary>
        /// The component that coroutines run on. Its Unity object test is false while nothing is
        /// bound or after the component is destroyed.
        /// </summary>
        private static TwCoroutine coroutine;

        /// <summary>
        /// 透過MonoBehaviour，執行時，一定要先設定
        /// </summary>
        /// <param name="obj"></param>

        public static void BindCoroutineClass(UnityEngine.GameObject obj)
        {
            // Binding the same object twice only logs. Binding a different object adds a new
            // component and points this field at it, leaving any earlier component in place.
            if (coroutine && coroutine.gameObject == obj) 
            {
                TwLog.e("can't add 'TwCoroutine again' !");
            }
            else
            {
                coroutine = obj.AddComponent<TwCoroutine>(); //Unity 4.3版後寫法
            }
        }

        /// <summary>
        /// 執行
        /// </summary>
        /// <param name="iEnumer"></param>
        public static UnityEngine.Coroutine RunCouroutine(IEnumerator iEnumer)
        {
            // With no bound component, nothing is started and callers get null instead of a
            // Coroutine.
            if(coroutine)
                return coroutine.StartCoroutine(iEnumer);
            return null;
        }


        /// <summary>
        /// 停止全部的 Coroutine
        /// <remarks>
        /// 執行此段的意義在於全部Coroutine一次性停止
        /// 避免有些Coroutine運行，重再跑的話，較會有timing點問題
        /// EX: 遊戲已經到結束了，但某些Coroutine才執行到一半...
        /// </remarks>
        /// </summary>        
        public static void StopAllCoroutines()
        {
            if (coroutine)
                coroutine.StopAllCoroutines();
        }

        /// <summary>
        /// 停止routine的 Coroutine
        /// </summary>
        /// <param name="routine"></param>
        public static void StopCorutines(UnityEngine.Coroutine routine)
        {
            if (coroutine)
                coroutine.StopCoroutine(routine);
        }
    }
}
