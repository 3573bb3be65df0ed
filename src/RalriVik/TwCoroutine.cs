/*
 * Host component for coroutines. Awake keeps it across scene loads so that running coroutines
 * survive them.
 */
using UnityEngine;

namespace RalriVik
{
    /// <summary>
    /// 外部使用 協同對象
    /// </summary>
    public class TwCoroutine : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(this);
        }
    }

    public class TwCoroutineAuto : MonoBehaviour
    {
    }
}
