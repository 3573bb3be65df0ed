/*
 * Plays background music on a source taken from the main object and plays positioned sound
 * effects, each on its own new object. Init must run before any background call, since it finds
 * that source. Effects are loaded by name from the "sound" bundle, or copied from a cache that
 * PreLoad fills and holds under an inactive pool object. A one-shot effect destroys itself when
 * its clip ends. A looping effect is recorded by instance id so that Stop can end it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalriVik
{
    class TwAudio : Singleton<TwAudio>
    {
        const string SOUND_POOL = "Sound Pool";

        const float Min_Volume = 0.0f;
        const float Max_Volume = 1.0f;
        
        GameObject m_PoolMgr = null;
        
        AudioSource m_BackGround = null; //背景音樂
        Dictionary<string, AudioSource> m_dicAudioPool = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Holds looping effects only, keyed by the instance id that Play returns.
        /// </summary>
        Dictionary<int, GameObject> m_dicAudio = new Dictionary<int, GameObject>();

        /// <summary>
        /// Needs an AudioSource on mainObj; without one, the next line throws.
        /// </summary>
        public void Init(GameObject mainObj)
        { 
            //初始化背景音樂
            m_BackGround = mainObj.GetComponent<AudioSource>();
            m_BackGround.loop = true;     //設定為循環撥放
            //new音效池對象， 用以限制 Instantiate 數量
            m_PoolMgr = new GameObject();
            m_PoolMgr.name = SOUND_POOL;

            GameObject.DontDestroyOnLoad(m_PoolMgr);            
            // Kept inactive so the cached templates under it stay silent, and kept across scene
            // loads so the cache survives them.
            m_PoolMgr.SetActive(false);            
        }

        #region 音效池管理
        /// <summary>
        /// 預先加載
        /// </summary>
        /// <param name="name"></param>
        public void PreLoad(string name)
        {            
            // A name that is already cached is skipped, so preloading it twice does not load a
            // second copy.
            if (m_dicAudioPool.ContainsKey(name)) return;

            AudioSource audio = LoadSound(name);
                        
            if (audio)
            {                
                audio.gameObject.transform.parent = m_PoolMgr.transform;
                m_dicAudioPool.Add(name, audio);
            }            
        }

        public void ClearPool()
        {
            // Destroys the template objects as well as dropping the entries. Copies that are
            // already playing are separate objects and keep going.
            foreach (AudioSource pAs in m_dicAudioPool.Values)
            {
                GameObject.Destroy(pAs.gameObject);
            }
            m_dicAudioPool.Clear();
        }
        #endregion

        #region 音樂控制

        public AudioSource LoadSound(string name)
        {            
            AudioSource source = null;

            UnityEngine.AudioClip audioClip = ITwLoader.LoadAsset("sound", name) as UnityEngine.AudioClip;

            if (audioClip != null)
            {
                // Each call makes a fresh object named after the sound; nothing here is reused.
                GameObject sound = new GameObject("Audio:" + name);
                source = sound.AddComponent<AudioSource>();
                source.clip = audioClip;                
            }
            return source;
        }

        /// <summary>
        /// 置換背景音樂
        /// </summary>
        /// <param name="name"></param>
        public void ExchangeBGM(string name)
        {
            AudioClip pClip = ITwLoader.LoadAsset("sound", name) as AudioClip;

            // An unknown name leaves the current clip unchanged, along with whether it is playing.
            if (pClip != null)
            {
                m_BackGround.clip = pClip;
            }
        }

        public void PlayBGM()
        {
            if (m_BackGround.isPlaying)
                return;

            m_BackGround.Play();
        }

        public void StopBGM()
        {
            if (!m_BackGround.isPlaying)
                return;

            m_BackGround.Stop();
        }

        public void PauseBGM()
        {
            if (!m_BackGround.isPlaying)
                return;

            m_BackGround.Pause();
        }
     
        public void IncreaseVolumeBGM()
        {
            // Steps by 0.1, clamped to 1.0: from 0.95 the sum 1.05 becomes 1.0.
            m_BackGround.volume = System.Math.Min(Max_Volume, m_BackGround.volume + 0.1f); 
        }

        public void ReduceVolumeBGM()
        {
            // Clamped at 0.0: from 0.05 the result is 0.0, not -0.05.
            m_BackGround.volume = System.Math.Max(Min_Volume, m_BackGround.volume - 0.1f); 
        }

        /// <summary>
        /// 播放音效
        /// </summary>
        /// <param name="name">音效命</param>
        /// <param name="pos">位置</param>
        /// <param name="parent">父類(optional)</param>
        public int Play(string name, Vector3 pos, float volume = 1.0f, bool loop = false, Transform parent = null)
        {
            AudioSource source = null;
            // An uncached name is loaded from the bundle. A cached one is copied, and the copy is
            // not placed under the pool object.
            if(!m_dicAudioPool.ContainsKey(name))          
                source = LoadSound(name);
            else
                source = GameObject.Instantiate(m_dicAudioPool[name]);

            if (source)
            {
                GameObject sound = source.gameObject;
                sound.transform.position = pos;

                if (parent)
                {
                    sound.transform.parent = parent;
                }
                
                source.volume = volume;
                source.loop = loop;
                source.Play();

                // Destroy is delayed by the clip length in seconds, so a one-shot copy removes
                // itself when it finishes and is never added to the table.
                if (!loop)
                {                 
                    GameObject.Destroy(sound, source.clip.length);//當音效結束時，摧毀物件
                }
                else
                {
                    m_dicAudio.Add(sound.GetInstanceID(), sound);
                }

                return sound.GetInstanceID();
            }

            // 0 marks a failed play; Stop ignores it because it is never recorded.
            return 0;   //播放失敗            
        }


        /// <summary>
        /// 播放音效 (跟隨父類)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="volume"></param>
        /// <param name="loop"></param>
        /// <returns></returns>
        public int Play(string name, Transform parent, float volume = 1.0f, bool loop = false)
        {
            // The sound starts at the parent's position and becomes its child, so it follows the
            // parent.
            return Play(name, parent.position, volume, loop, parent);
        }


        public void Stop(int nAudioId)
        {
            if (m_dicAudio.ContainsKey(nAudioId))
            {
                GameObject sound = m_dicAudio[nAudioId];
                GameObject.Destroy(sound);
                m_dicAudio.Remove(nAudioId);
            }
        }
     
        #endregion 音樂控制
    }
}
