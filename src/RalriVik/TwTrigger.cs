/*
 * Holds one trigger callback and passes each pair of objects from OnTriggerEnter to it, doing
 * nothing while none is set.
 */
using System;
using UnityEngine;

namespace RalriVik
{
    class TwTrigger : Singleton<TwTrigger>
    {
        public Action<GameObject, GameObject> onTriggerEnter;

        public void OnTriggerEnter(GameObject obj1, GameObject obj2)
        {
            if (onTriggerEnter != null)
                onTriggerEnter(obj1, obj2);                     
        }
    }
}
