/*
 * Measures frame rate over short real-time windows, smooths it as the mean of the last 30 window
 * rates, and draws that value with the lowest and highest smoothed values logged over the last
 * nRefreshTime seconds. Update is the only writer of the shared rate fields and OnGUI only reads
 * them. The static Instance and nEnabled let other code turn the display on or off.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

public class FpsShow : MonoBehaviour
{
    [Tooltip("更新帧率的时间间隔")]
    public float m_UpdateShowDeltaTime = 0.01f;

    List<float> m_Frames = new List<float>();

    // 当前FPS
    float mFps;
    float mMinFps = 1000;
    float mMaxFps;

    private float m_LastUpdateShowTime;
    private int m_FrameUpdate;

    private List<TFrame> m_FrameLogs = new List<TFrame>();

    public static FpsShow Instance;

    public float nRefreshTime = 3.0f;

    /// <summary>
    /// Pooled record of one smoothed rate and its wall-clock time; Get hands back the oldest
    /// returned record before allocating a new one.
    /// </summary>
    class TFrame
    {
        public System.DateTime time;
        public float fps;

        static List<TFrame> pool = new List<TFrame>();

        public static TFrame Get()
        {
            if (pool.Count > 0)
            {
                TFrame b = pool[0];
                pool.RemoveAt(0);
                return b;
            }

            return new TFrame();
        }

        public static void Remove(TFrame obj)
        {
            pool.Add(obj);
        }
    }

    public static bool nEnabled = true;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        m_LastUpdateShowTime = Time.realtimeSinceStartup;

        // Disabling the component here stops both Update and OnGUI from running.
        if (nEnabled == false)
            base.enabled = false;
    }

    void Update()
    {
        m_FrameUpdate++;

        // Example: with a 0.01 s interval and 3 frames counted over 0.05 s, the window rate is 3 /
        // 0.05 = 60.
        if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
        {
            mFps = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
            m_FrameUpdate = 0;
            m_LastUpdateShowTime = Time.realtimeSinceStartup;

            m_Frames.Add(mFps);
            if (m_Frames.Count > 30)
            {
                m_Frames.RemoveAt(0);
            }

            mFps = m_Frames.Average();

            var curTime = System.DateTime.Now;
            var frame = TFrame.Get();
            frame.fps = mFps;
            frame.time = System.DateTime.Now;
            m_FrameLogs.Add(frame);

            // Logs are appended in time order, so removing from the front until one is recent
            // enough trims every expired entry; for a non-negative nRefreshTime the entry just
            // added stays, so Min and Max get a list with at least one entry.
            while (m_FrameLogs.Count > 0)
            {
                if ((curTime - m_FrameLogs[0].time).TotalSeconds > nRefreshTime)
                {
                    TFrame.Remove(m_FrameLogs[0]);
                    m_FrameLogs.RemoveAt(0);
                }
                else break;
            }

            mMinFps = m_FrameLogs.Min(p => p.fps);
            mMaxFps = m_FrameLogs.Max(p => p.fps);
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(Screen.width / 2, 0, 300, 100), string.Format("FPS: {0}  min:{1} max:{2}", (int)mFps, (int)mMinFps, (int)mMaxFps));
    }
}
