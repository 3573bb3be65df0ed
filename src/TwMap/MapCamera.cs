/*
 * Wraps one Unity Camera so the map code can move, rotate, follow and tour with it, and set its
 * culling mask, clip planes, field of view and depth. The constructor stores the camera and
 * records its starting pose, so SeRetCamera can later snap back to that pose. Most movement
 * methods scale by Time.deltaTime and move only one step per call, so they must be called every
 * frame until the camera arrives. Culling-mask edits share m_nListMaskLayer, which records the
 * layer bits added through AddCullingMask so that one of them can be taken away later.
 */
using UnityEngine;
using System.Collections;

namespace TwMap
{
    public class MapCamera
    {
        private Camera m_self;
        public GameObject m_SelfObj;
        private bool m_bInitThirdPersonFollow = false;//确保ThirdPersonFollow中的初始化三人称相机移动偏移赋值只赋值一次
        private Vector3 m_vThirdPersonOffset = Vector3.zero;//相机跟随角色的偏移值，角色坐标加偏移坐标就等于相机位置
        private ThirdPersonCameraMoveEffect mThirdPersonCameraMoveEffect;
        public System.Action onIniHeroCallBack;
        /// <summary>
        /// Lerp rate used by ThirdPersonFollow; the default of 10 equals the "height" setting.
        /// </summary>
        private float mCameraAcceleration = 10.0f;
        private Vector3 RecordCameraPos = Vector3.zero;
        private Quaternion RecordCameraAngle = Quaternion.identity;
        bool b_Init = false;
        private RalriVik.TwCoroutineAuto mCoroutine;
        /// <summary>
        /// Single-bit masks added by AddCullingMask, each stored once; ReMoveCullingMask rebuilds
        /// the whole mask from this list.
        /// </summary>
        private System.Collections.Generic.List<int> m_nListMaskLayer = new System.Collections.Generic.List<int>();

        public MapCamera(Camera obj)
        {
            this.m_self = obj;
            this.m_SelfObj = obj.gameObject;
            // The camera must be stored before Init runs, because Init records its current
            // position and rotation.
            this.Init();
        }

        private void Init()
        {
            this.m_nListMaskLayer.Clear ();
            this.m_bInitThirdPersonFollow = false;
            this.InitRecordCameraPos();
        }

        public bool IsInView(MapObj obj)
        {
            return false;
        }

        public void SetThirdPersonCameraMoveEffect(ThirdPersonCameraMoveEffect _type)
        {
            mThirdPersonCameraMoveEffect = _type;
            switch (mThirdPersonCameraMoveEffect)
            {
                case ThirdPersonCameraMoveEffect.low:
                    mCameraAcceleration = 2.0f;
                    break;
                case ThirdPersonCameraMoveEffect.middle:
                    mCameraAcceleration = 5.0f;
                    break;
                case ThirdPersonCameraMoveEffect.height:
                    mCameraAcceleration = 10.0f;
                    break;
                // Any other value keeps the previous acceleration.
                default:
                    break;
            }
        }

        public void AddCullingMask(string maskName)
        {
            // An unknown name gives layer -1, and C# masks the shift count, so 1 << -1 is 1 << 31,
            // a negative value that the check below ignores; a real layer 31 is ignored the same
            // way.
            int nMask = 1 << LayerMask.NameToLayer(maskName);
            if( nMask > 0 )
            {
                if( this.m_nListMaskLayer.Count > 0 )
                {
                    if( this.m_nListMaskLayer.Contains(nMask) == false )
                    {
                        this.m_nListMaskLayer.Add(nMask);
                    }
                }
                else
                {
                    this.m_nListMaskLayer.Add(nMask);
                }
                this.m_self.cullingMask |= nMask;
            }
        }

        public void ReMoveCullingMask(string remaskName)
        {
            int nMask = 1 << LayerMask.NameToLayer(remaskName);
            int totalMask = 0;
            // Only bits added through AddCullingMask can be removed; any other name does nothing.
            if( this.m_nListMaskLayer.Count > 0 && this.m_nListMaskLayer.Contains(nMask))
            {
                // The new mask is the sum of the recorded bits minus the removed one, so bits set
                // on the camera any other way are dropped. Example: with 1<<8 and 1<<9 recorded,
                // removing 1<<9 leaves a mask of 256.
                this.m_nListMaskLayer.ForEach(delegate(int layer) {
                    totalMask += layer;
                });
                totalMask -= nMask;
                this.m_self.cullingMask = totalMask;
                this.m_nListMaskLayer.Remove(nMask);
            }
        }

        public void ReMoveAllCullingMask()
        {
            // The recorded list is kept, so a later ReMoveCullingMask rebuilds the mask from the
            // remaining recorded bits.
            this.m_self.cullingMask = 0;
        }

        /// <summary>
        /// 设置摄像机的角度
        /// </summary>
        public void SetRotateEuler(int x,int y,int z)
        {
            this.m_self.transform.localRotation = Quaternion.Euler(x,y,z);
        }

        /// <summary>
        /// 设置相机旋转
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="speed"></param>
        /// <param name="bisWorldPos"></param>
        public void SetRotation(Vector3 axis,float speed, bool bisWorldPos = true)
        {
            if (bisWorldPos == true)
            {
                // speed is in degrees per second, so at 90 and a 0.02 s frame the camera turns 1.8
                // degrees on this call.
                this.m_self.transform.Rotate(axis, Time.deltaTime * speed, Space.World);
            }
            else
            {
                this.m_self.transform.Rotate(axis, Time.deltaTime * speed, Space.Self);
            }
        }

        /// <summary>
        /// 设置相机位移
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="speed"></param>
        /// <param name="bisWorldPos"></param>
        public void SetTranslate(Vector3 axis, float speed, bool bisWorldPos = true)
        {
            if (bisWorldPos == true)
            {
                // speed is in units per second along axis, so a longer axis gives a proportionally
                // longer step.
                this.m_self.transform.Translate(axis * Time.deltaTime * speed, Space.World);
            }
            else
            {
                this.m_self.transform.Translate(axis * Time.deltaTime * speed, Space.Self);
            }
            
        }

        public void SetPosition(Transform pos, bool bisWorldPos = true)
        {
            if (bisWorldPos == true)
            {
                // Copies the target's position once; the camera does not keep following it.
                this.m_self.transform.position = pos.position;
            }
            else
            {
                this.m_self.transform.localPosition = pos.localPosition;
            }
        }

        /// <summary>
        /// 设置距离
        /// </summary>
        public void SetClippingPlanes(float nearClipPlane,float farClipPlane)
        {
            this.m_self.nearClipPlane = nearClipPlane;
            this.m_self.farClipPlane = farClipPlane;
        }

        /// <summary>
        /// 设置视角
        /// </summary>
        public void SetFieldofView(float fieldofView)
        {
            this.m_self.fieldOfView = fieldofView;
        }

        /// <summary>
        /// 第一人称跟随
        /// </summary>
        public void OnePersonFollow(Transform _target,float Height)
        {
            //相机绑在角色身上，用localposition，setparent相机会随角色移动
            this.m_self.transform.parent = _target;
            // Because the camera is now parented, it rides along with the target; Height is
            // measured in the target's local space, above its pivot.
            this.m_self.transform.localPosition = new Vector3(0f, Height,0f);
            this.m_self.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 第三人称跟随
        /// </summary>
        /// <param name="_target"></param>
        public void ThirdPersonFollow(Transform _target)
        {
            if (this.m_bInitThirdPersonFollow == false)
            {
                // The first call fixes the offset from where the camera stands at that moment, and
                // Init is the only place that clears the flag, so each MapCamera sets the offset
                // once.
                this.m_vThirdPersonOffset = this.m_self.transform.position - _target.position;
                this.m_bInitThirdPersonFollow = true;
            }

            var pos = _target.position + this.m_vThirdPersonOffset;
            // Closes a fraction of the gap each frame: at deltaTime 0.02 and acceleration 10 it
            // covers 20% of the remaining distance, so the camera eases in and trails a moving
            // target.
            this.m_self.transform.position = Vector3.Lerp(this.m_self.transform.position, pos, Time.deltaTime * mCameraAcceleration);
        }

        /// <summary>
        /// 初始化摄像机设置
        /// </summary>
        public void InitRecordCameraPos()
        {
            // Runs from the constructor and can be called again to take a new snapshot for
            // SeRetCamera.
            RecordCameraPos = this.m_self.transform.position;
            RecordCameraAngle = this.m_self.transform.rotation;
        }

        /// <summary>
        /// 重置摄像机位置
        /// </summary>
        public void SeRetCamera()
        {
            this.m_self.transform.position = RecordCameraPos;
            this.m_self.transform.rotation = RecordCameraAngle;
        }

        /// <summary>
        /// 视角平移，镜头平滑移到指定位置
        /// </summary>
        /// <param name="_point">指定到达的位置点</param>
        /// <param name="_speed">移动速度</param>
        public void SetMoveTargetPos(Transform _point, float _speed)
        {
            // Stops once within 0.8 units, so repeated calls end instead of creeping toward the
            // point forever.
            if (Vector3.Distance(this.m_self.transform.position, _point.position) > 0.8f)
            {
                this.m_self.transform.position = Vector3.Lerp(this.m_self.transform.position, _point.position, Time.deltaTime * _speed);
                // Turns the camera toward the point on every step, so it faces where it is
                // heading.
                this.m_self.transform.LookAt(_point);
            }
        }

        /// <summary>
        /// 调整摄像机深度
        /// </summary>
        /// <param name="_depth"></param>
        public void SetDepth(int _depth)
        {
            this.m_self.depth = _depth;
        }

        //镜头漫游
        public void SetMapCameraRoam(float _Speed, sVetor3[] paths)
        {
            // A null path does nothing; otherwise the points are copied into a Vector3 array for
            // iTween.
            if (paths != null)
            {
                Vector3[] pathPosList = new Vector3[paths.Length];
                int nNum = 0;
                foreach (var path in paths)
                {
                    pathPosList[nNum].x = path.x;
                    pathPosList[nNum].y = path.y;
                    pathPosList[nNum].z = path.z;
                    nNum++;
                }
                Hashtable t = new Hashtable();
                t.Add("path", pathPosList);
                t.Add("easeType", RalriVik.iTween.EaseType.linear);//运动方式
                t.Add("movetopath", true);//是否移动到路径的开始点
                t.Add("orienttopath", true);
                t.Add("speed", _Speed);//运动速度
                t.Add("looptype", RalriVik.iTween.LoopType.once);//闭环路径方式（endless无限循环，once单次，loop路径完成后回到原点）

                // iTween runs the tour on its own after this call, and the method returns at once.
                RalriVik.iTween.MoveTo(m_SelfObj, t);
            }
        }


        #region 镜头介绍专用
        //初始化角色的委托
        public void SetInitHeroCallBack(System.Action callback)
        {
            onIniHeroCallBack = callback;
        }

        private void OnIniHeroCallBack()
        {
            // The delegate runs only if one was set through SetInitHeroCallBack or the public
            // field.
            if (onIniHeroCallBack != null)
            {
                onIniHeroCallBack();
            }
        }


        public void LookAtPlayer(Transform target)
        {
            // Works on Camera.main rather than on the wrapped camera, whichever MapCamera it is
            // called on.
            float rotationx = Camera.main.gameObject.transform.eulerAngles.x;
            float rotationy = Camera.main.gameObject.transform.eulerAngles.y;
            float rotationz = Camera.main.gameObject.transform.eulerAngles.z;

            float rotationxx = target.eulerAngles.x;
            float rotationyy = target.eulerAngles.y;
            float rotationzz = target.eulerAngles.z;

            // LerpAngle takes the shorter way around 360, so 350 toward 10 passes through 360
            // rather than going down. Each angle covers deltaTime*1.5 of its gap per call.
            float x = Mathf.LerpAngle(rotationx, rotationxx, Time.deltaTime * 1.5f);
            float y = Mathf.LerpAngle(rotationy, rotationyy, Time.deltaTime * 1.5f);
            float z = Mathf.LerpAngle(rotationz, rotationzz, Time.deltaTime * 1.5f);
            Camera.main.gameObject.transform.eulerAngles = new Vector3(x, y, z);
        }
        #endregion
    }
}
