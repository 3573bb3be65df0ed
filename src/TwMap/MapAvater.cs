/*
 * Wraps a scene GameObject as an avatar map object and forwards animation, model and effect
 * requests to its components. The constructor caches the Model, Animator, CharacterController and
 * EffectBornPoint and makes sure a NavMeshAgent and NavMeshObstacle exist, leaving both disabled.
 * Animation calls go straight to the Animator. Model calls are skipped when no Model is attached.
 * CreateEffect loads a prefab, registers it with the current map through ITwMapRoot and places it
 * at a given transform.
 */
using Object = UnityEngine.Object;
using System;
using System.Collections.Generic;
using UnityEngine;
using RalriVik;
using TwUI;

namespace TwMap
{
    public class MapAvater : MapObj
    {
        /// <summary>
        /// May be null. Every Model-backed method below then does nothing, and the ones that return
        /// a GameObject return null.
        /// </summary>
        private Model m_Model;
        /// <summary>
        /// EffectPointList reads this without a null check, so that call needs an EffectBornPoint
        /// on the object.
        /// </summary>
        private EffectBornPoint m_EffectPoint;

        public Animator          m_Animator;
        public CharacterController m_Controller;
        
        
        public NavMeshAgent m_Agent;
        public NavMeshObstacle m_Obstacle;
        
        Vector3 HeroDir = Vector3.zero;

        public MapAvater(GameObject obj, int nHashCode)
        : base(obj, nHashCode)
        {
            m_Model                     = obj.GetComponent<Model>();
            m_Animator                  = obj.GetComponent<Animator>();
            m_Controller                = obj.GetComponent<CharacterController>();
            m_EffectPoint               = obj.GetComponent<EffectBornPoint>();

            // The agent is created if missing, then disabled and warped to the origin, so
            // navigation stays off until other code enables it.
            m_Agent = obj.GetComponent<NavMeshAgent>();
            if (m_Agent == null)
            {
                m_Agent = obj.AddComponent<NavMeshAgent>();
            }
            m_Agent.enabled = false;
            m_Agent.Warp(Vector3.zero);
            // The object must carry a CharacterController, since its radius sizes the agent here
            // and CharacterControllerEnabled toggles it later.
            m_Agent.radius = m_Controller.radius;

            m_Obstacle = obj.GetComponent<NavMeshObstacle>();
            if (m_Obstacle == null)
            {
                m_Obstacle = obj.AddComponent<NavMeshObstacle>();
            }
            m_Obstacle.enabled = false;
            // Carving is set now but takes effect only once the obstacle is enabled, when it cuts
            // the avatar's footprint out of the NavMesh.
            m_Obstacle.carving = true;
        }

        public override MAPOBJ_TYPE GetObjType()
        {
            return MAPOBJ_TYPE.AVATER;
        }
        public void OnClear()
        {

        }

        public void Move(float Speed)
        {
        }
        public void RepulseMove(Vector3 dir, float speed)
        {
        }

        /// <summary>
        /// 面向对象
        /// 主要用于转向.
        /// </summary>
        public void LookAtPlayer(Vector3 position, float RotateSpeed)
        {
            // Turns only part of the way each frame: the yaw before and after LookAt is blended by
            // deltaTime times RotateSpeed. With deltaTime 0.02 and speed 10, t is 0.2, so turning
            // from 0 toward 90 degrees gives 18. LerpAngle takes the short way round (350 to 10
            // passes through 0) and clamps t at 1, which snaps straight to the target.
            float srcAngle = m_self.transform.eulerAngles.y;
            m_self.transform.LookAt(position);
            float dstAngle = m_self.transform.eulerAngles.y;
            float disAngle = Mathf.LerpAngle(srcAngle, dstAngle, Time.deltaTime * RotateSpeed);

            // Pitch and roll from LookAt are discarded, so the avatar stays upright even when the
            // target is above or below it.
            m_self.transform.eulerAngles = new Vector3(0, disAngle, 0);
        }

        #region  public method
        /// <summary>
        /// 动画方法.
        /// </summary>
        public void SetAction(String name, int _state)
        {
            // Sets an integer Animator parameter, so the controller's transitions decide which
            // state plays.
            m_Animator.SetInteger(name, _state);
        }
        public void SetTrigger(String name)
        {
            m_Animator.SetTrigger(name);
        }
        public void ResetTrigger(String name)
        {
            m_Animator.ResetTrigger(name);
        }
        public void SetBool(String name, bool bo)
        {
            m_Animator.SetBool(name, bo);
        }
        /// <summary>
        /// Animator.CrossFade treats the duration as a fraction of the state length, so the default
        /// 0.1 blends over a tenth of it.
        /// </summary>
        public void CrossFade(String name, float duration = 0.1f)
        {
            m_Animator.CrossFade(name, duration);
        }
        public void Play(String name)
        {
            m_Animator.Play(name);
        }
        //return effect point list
        public List<Transform> EffectPointList()
        {
            // An empty list is returned as null, so callers must null-check rather than test
            // Count.
            if (m_EffectPoint.m_EffectPointList.Count > 0)
            {
                return m_EffectPoint.m_EffectPointList;
            }
            return null;
        }

        public GameObject CreateEffect(string EffectName, Transform parent,
                                                    bool isParent = true, bool isAutoDestroy = true)
        {
            GameObject res = ITwLoader.LoadAsset("prefab", EffectName) as GameObject;
            if (res == null)
            {
                TwLog.e("effect name null " + EffectName);
                // A missing prefab is logged and null is returned; nothing is registered with the
                // map.
                return res;
            }
            MapObj objEffect = ITwMapRoot.GetCurrentMap().AddPrefabObj(res, MAPOBJ_TYPE.NORMAL);
            if (isParent)
            {
                objEffect.m_self.transform.parent = parent;
                objEffect.m_self.transform.localPosition = Vector3.zero;
                // The child's local rotation is set to the parent's own local rotation, so the
                // parent's rotation is effectively applied on top of itself. Use isParent false to
                // copy the world rotation instead.
                objEffect.m_self.transform.localEulerAngles = parent.localEulerAngles;
            }
            else
            {
                objEffect.m_self.transform.position = parent.position;
                objEffect.m_self.transform.eulerAngles = parent.eulerAngles;
            }

            if(isAutoDestroy)
            {
                if (objEffect.m_self.GetComponent<Effect>() != null)
                {
                    // The Effect component is initialised with the map object id, which links it
                    // to the entry made by AddPrefabObj.
                    objEffect.m_self.GetComponent<Effect>().Init(objEffect.m_nId);
                }
                else
                {
                    objEffect.m_self.AddComponent<Effect>().Init(objEffect.m_nId);
                }
            }
            return objEffect.m_self;
        }

        //disable collider 
        public void CharacterControllerEnabled(bool _isOnOff = true)
        {
            m_Controller.enabled = _isOnOff;
        }

        public void SetActionCallBack(System.Action<string> callback)
        {
            if (m_Model != null)
            {
                m_Model.SetActionCallBack(callback);
            }
        }

        public void SetActionFinish(System.Action<int, int> callback)
        {
            if (m_Model != null)
            {
                m_Model.SetActionFinish(callback);
            }
        }

        public void DamageFlashEffect()
        {
            if(m_Model != null)
            {
                m_Model.DamageFlashEffect();
            }
        }

        public void SetChangeHeroModel(string bodyModelName, int lightKey = 0)
        {
            if (m_Model != null)
            {
                m_Model.SetChangeHeroModel(bodyModelName, lightKey);
            }
        }

        public GameObject SetChangeOtherModel(string modelName, int hangPointIndex = 0, int lightKey = 0)
        {
            GameObject ga = null;
            if (m_Model != null)
            {
                ga = m_Model.SetChangeOtherModel(modelName, hangPointIndex, lightKey);
            }
            return ga;
        }

        public void OpenFlowLight(int key)
        {
            if (m_Model != null)
            {
                // Uses the static Model helper on this model's shader model list with the given
                // light key.
                Model.OpenFlowLight(m_Model.listShaderModels, key);
            }
        }

        public GameObject CreateActionTrail(string prefabName, int index = 0)
        {
            GameObject actionTrailGo = null;
            if (m_Model != null)
            {
                actionTrailGo = m_Model.CreateActionTrail(prefabName, index);
            }
            return actionTrailGo;
        }

        #endregion
    
    }
}
