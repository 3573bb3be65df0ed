using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The points on a model where its effects are born.
/// </summary>
public class EffectBornPoint : MonoBehaviour
{
    public List<Transform> m_EffectPointList = new List<Transform>();
}
