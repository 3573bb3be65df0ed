/*
 * Calls a handler when a collider with the configured tag enters this trigger, passing the
 * entering object and this one. With no handler set, it calls TwGameMain.OnTriggerEnterCallBack
 * instead.
 */
using System;
using UnityEngine;
using TwShell;
using TwMap;

public class TriggerBox : MonoBehaviour {

    private Action<GameObject, GameObject> onTriggerEnter;

    string m_TriggerTag = string.Empty;

    public void SetTriggerEnter(Action<GameObject, GameObject> callback, string triggerTag = null)
    {
        onTriggerEnter = callback;
        m_TriggerTag = string.IsNullOrEmpty(triggerTag) ? TwMapTag.m_sPlayer : triggerTag;

    }


    void OnTriggerEnter(Collider other)
    {
        // The tag stays empty until SetTriggerEnter runs, so any entry before that is ignored.
        if (string.IsNullOrEmpty(m_TriggerTag))
        {
            return;
        }

        if (other.CompareTag(m_TriggerTag))
        {
            if (onTriggerEnter != null)
            {
                onTriggerEnter(other.gameObject, gameObject);
            }
            else
            {
                TwGameMain.OnTriggerEnterCallBack(other.gameObject, gameObject);
            }
           
        }
    }

}
