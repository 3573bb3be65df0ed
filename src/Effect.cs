/*
 * Times a spawned particle effect. Init records each child particle system's finish time in
 * ascending order. Update then advances a clock and deactivates each particle object once its time
 * passes. On reaching destroyTime it restores every recorded active state and removes the object
 * registered under Init's id from the current map. Finding a looping system with an enabled
 * renderer sets isLoop, and Update then does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TwMap;

public class Effect : MonoBehaviour
{
    public bool isLoop = false;
    public float destroyTime = 10.0f;
   

    float time = 0f;

    int ObjID = 0;
    // 播放器的列表 
    public List<ParticleTime> m_ParticleTimes;

    public int m_ParticleIndex;
    public void Init(int _id)
    {
        ObjID = _id;
       
       // The list is built only when empty, so a list filled in the Inspector keeps its entries
       // and its destroyTime.
       if(m_ParticleTimes == null || m_ParticleTimes.Count ==0)
       {    // 赋值一次列表 
           m_ParticleTimes = new List<ParticleTime>();
            float totalTime = 0f;
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; i++)
            {
                ParticleSystem particle = particles[i];
                if (particle.loop && particle.GetComponent<Renderer>().enabled)
                {
                    isLoop = true;
                    break;
                }
                // E.g. duration 2, delay 0.5 and lifetime 1 give 3.5; destroyTime becomes the
                // largest such sum. Collection stops at the first looping visible system.
                float time = particle.duration + particle.startDelay + particle.startLifetime;
                if (time > totalTime)
                    totalTime = time;
                m_ParticleTimes.Add(new ParticleTime { time = time, particle = particle.gameObject, active = particle.gameObject.activeInHierarchy });
            }
            destroyTime = totalTime;
        }
       m_ParticleTimes = m_ParticleTimes.OrderBy(p => p.time).ToList();
        m_ParticleIndex = 0;
    } 
  
    private void Update()
    {
        if (!isLoop)
        {
            if (time >= destroyTime)
            {
                if (m_ParticleTimes != null)
                {
                    // 把列表中的粒子恢复
                    int length = m_ParticleTimes.Count;
                    for (int i = 0; i < length; i++)
                    {
                        ParticleTime p = m_ParticleTimes[i];
                        if (p.particle)
                            p.particle.SetActive(p.active);
                    }
                }
                if (ITwMapRoot.GetCurrentMap()!=null)
                    ITwMapRoot.GetCurrentMap().DelMapObj(ObjID, false);
                time = 0; 
            }
            else
            {
                time += Time.deltaTime;
            }
            // m_ParticleIndex only moves forward, so each sorted entry is switched off once, in
            // time order, after the clock strictly passes its time.
            while (m_ParticleTimes != null && m_ParticleTimes.Count > m_ParticleIndex)
            {
                if (m_ParticleTimes[m_ParticleIndex].time < time)
                {
                    m_ParticleTimes[m_ParticleIndex++].particle.SetActive(false);
                }
                else
                    break;
            }
        } 
    }

    public class ParticleTime
    {
        public float time;
        public GameObject particle;
        public bool active;
    }
}
