/*
 * Plays a full-screen movie from a path under TwUtil's read-only folder, on a black background,
 * and any input cancels it. Init does nothing.
 */
using RalriVik;
using UnityEngine;

namespace TwShell
{
    /// <summary>
    /// 视频播放组件
    /// 
    /// 控制视频播放,利用unity3d内的视频播放接口
    /// </summary>
    internal class TwVideo : Singleton<TwVideo>
    {
        internal void Init()
        {
            
        }

        internal void PlayMovie(string strPath)
        {
            Handheld.PlayFullScreenMovie(TwUtil.GetReadOnlyPath() + strPath, Color.black, FullScreenMovieControlMode.CancelOnInput);
        }
    }

}
