/*
 * Static entry points for sound, each forwarding unchanged to the one shared TwAudio instance.
 * That instance owns the background-music source, the name-keyed cache of preloaded sounds and the
 * table of looping sounds. Background-music calls need TwAudio.Init to have run first, since they
 * read the source that Init looks up. A Play call returns an id that Stop can later use. PreLoad
 * fills the cache that Play copies from, and ClearPool empties it.
 */
namespace RalriVik
{
    // 音效功能
    public static class ITwAudio
    {
        #region BGM系統
        /// <summary>
        /// 切換背景音樂
        /// </summary>
        /// <param name="name"></param>
        public static void ExchangeBGM(string name)
        {
            Singleton<TwAudio>.Instance.ExchangeBGM(name);
        }

        /// <summary>
        /// 播放背景音樂
        /// </summary>
        public static void PlayBGM()
        {
            Singleton<TwAudio>.Instance.PlayBGM();
        }

        /// <summary>
        /// 停止背景音樂
        /// </summary>
        public static void StopBGM()
        {
            Singleton<TwAudio>.Instance.StopBGM();
        }

        /// <summary>
        /// 暫停背景音樂
        /// </summary>
        public static void PauseBGM()
        {
            Singleton<TwAudio>.Instance.PauseBGM();
        }

        /// <summary>
        /// 提高音量
        /// </summary>
        public static void IncreaseVolumeBGM()
        {
            Singleton<TwAudio>.Instance.IncreaseVolumeBGM();
        }

        /// <summary>
        /// 減少音量
        /// </summary>
        public static void ReduceVolumeBGM()
        {
            Singleton<TwAudio>.Instance.ReduceVolumeBGM();
        }


        #endregion


        #region 音效


        /// <summary>
        /// 播放音效
        /// </summary>
        public static int Play(string name, UnityEngine.Vector3 pos, float volume = 1.0f, bool loop = false)
        {
            // Passes no parent, so the sound is created at pos and does not move afterward.
            return Singleton<TwAudio>.Instance.Play(name, pos, volume, loop, null);
        }

        /// <summary>
        /// 播放音效 (跟隨父類)
        /// </summary>
        public static int Play(string name, UnityEngine.Transform parent, float volume = 1.0f, bool loop = false)
        {
            return Singleton<TwAudio>.Instance.Play(name, parent, volume, loop);
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public static void Stop(int nAudioId)
        {
            // Only ids of looping sounds are kept, so Stop ignores the id of a one-shot sound or
            // the 0 from a failed play.
            Singleton<TwAudio>.Instance.Stop(nAudioId);
        }

        /// <summary>
        /// 預先加載(加入音效池)
        /// </summary>
        /// <param name="name"></param>
        public static void PreLoad(string name)
        {
            Singleton<TwAudio>.Instance.PreLoad(name);
        }

        /// <summary>
        /// 清空音效池
        /// </summary>
        public static void ClearPool()
        {
            Singleton<TwAudio>.Instance.ClearPool();
        }

        #endregion
    }


}
