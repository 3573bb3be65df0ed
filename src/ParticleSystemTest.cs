/*
 * Shows, through immediate-mode GUI, the summed live particle count of every child particle system
 * with a running peak, plus each system's current and peak count. Start collects the systems and
 * sets each peak to zero. Each OnGUI call raises the peaks and lists the systems by highest peak
 * first. The button clears all peaks and switches each direct child off and back on.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

class ParticleSystemTest : MonoBehaviour {

    public List<ParticleSystem> m_Particle;
    private Dictionary<ParticleSystem, int> m_DicParticleMax = new Dictionary<ParticleSystem, int>();
    int max;

    void Start() {

        m_Particle = new List<ParticleSystem>();
        ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in pss) {
            m_Particle.Add(particle);
            m_DicParticleMax.Add(particle, 0);
        }
    }
    void Update() {

    }
    void OnGUI() {
        // Peaks are sampled only inside OnGUI, so they update when the GUI is drawn, which can
        // happen several times per frame.
        int currSum = m_Particle.Sum(p => p.particleCount);
        if (currSum > max) {
            max = currSum;
        }
        GUILayout.Label("Sum:" + currSum + " Max:" + max);
        if (GUI.Button(new Rect(295, 80, 100, 50), "重置")) {
            max = 0;
            for (int i = 0; i < this.transform.childCount; i++) {
                Transform trans = this.transform.GetChild(i);
                trans.gameObject.SetActive(false);
                trans.gameObject.SetActive(true);
            }

            var items = from pair in m_DicParticleMax
                        orderby pair.Value descending
                        select pair;
            // ToArray takes a snapshot, so the dictionary can be written to while the loop runs
            // over it.
            foreach (KeyValuePair<ParticleSystem, int> item in items.ToArray()) {
                m_DicParticleMax[item.Key] = 0;
            }
        }
        // The sort uses the peaks from before this call updates them.
        var items2 = from pair in m_DicParticleMax
                     orderby pair.Value descending
                     select pair;
        foreach (KeyValuePair<ParticleSystem, int> item in items2.ToArray()) {
            if (m_DicParticleMax[item.Key] < item.Key.particleCount) {
                m_DicParticleMax[item.Key] = item.Key.particleCount;
            }
            GUILayout.Label(item.Key.name + " curr:" + item.Key.particleCount + " Max:" + m_DicParticleMax[item.Key]);
        }
    }
}
