/*
 * Drives a character model's visuals. It swaps body variants and attachments spawned on hang-point
 * transforms. It tints skinned renderers, or plain mesh renderers when there are none, with a
 * timed damage flash and an optional glow read from config strings. It also relays animation
 * events to callbacks set from outside. Awake and Start prepare the body lookup, flash duration
 * and flash color; Update then ends each flash after m_Flashtime seconds. Every tint writes
 * through Renderer.material, which gives each renderer its own material instance.
 */
using System;
using System.Collections.Generic;
using RalriVik;
using UnityEngine;
 
[RequireComponent(typeof(EffectBornPoint))]
public class Model : MonoBehaviour
{
    private Shader[] m_BaseShaders;
  
    /// <summary>
    /// Body variants set in the Inspector; SetChangeHeroModel falls back to the first entry, so it
    /// needs at least one entry with a prefab.
    /// </summary>
    public List<ModelPart> m_HeroBodyList = new List<ModelPart>();
 
    /// <summary>
    /// Names of spawned attachments, shared across all hang points and cleared whenever an occupied
    /// hang point is replaced.
    /// </summary>
    private List<string> m_ModelNameList = new List<string>();
 
    public Transform[] T_AvatarPos;
    private Dictionary<string, GameObject> m_DicHeroBody = new Dictionary<string, GameObject>();

    // Flash Color
    private float m_Flashtime = 0.15f;
    private Color cFlashColor;
    private float m_flashtimeTotal = 0f;

    /// <summary>
    /// Maps a hang-point name to the object currently attached there, so a later call can destroy
    /// and replace it.
    /// </summary>
    private Dictionary<string, GameObject> m_DicModelHangPoint = new Dictionary<string, GameObject>();
    public void Awake()
    {
        // float.TryParse writes 0 when the string does not parse, which leaves Update with no
        // flash window to count.
        float.TryParse(TwKVconfig.GetStrById(123), out m_Flashtime);
        SkinnedMeshRenderer[] skinnedMeshRenderer = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        List<Shader> shader = new List<Shader>();
        for (int i = 0; i < skinnedMeshRenderer.Length; i++)
        {
            SkinnedMeshRenderer skin = skinnedMeshRenderer[i];

            shader.Add(skin.material.shader);
        }
        m_BaseShaders = shader.ToArray();

        if (m_HeroBodyList.Count > 0)
        {
            for (int i = 0; i < m_HeroBodyList.Count; i++)
            {
                ModelPart temp = m_HeroBodyList[i];
                if (!m_DicHeroBody.ContainsKey(temp.modelName))
                    m_DicHeroBody.Add(temp.modelName, temp.modelPrefab);
            }
        }
    }
    void Start()
    {
        string str = TwKVconfig.GetStrById(122);
        cFlashColor = ToColorNumber(str);
        SetMaterial(false);
    }

    public GameObject SetChangeOtherModel(string modelName,int hangPointIndex = 0,int lightKey = 0)
    {
        return CreateWeapon(modelName, hangPointIndex, lightKey);
    } 

    // 创建武器
    private GameObject CreateWeapon(string modelName,int index = 0,int lightKey = 0)
    {
        GameObject obj = null;
        if (m_DicModelHangPoint.Count > 0)
        {
            // An occupied hang point keeps its object when the name is already listed (returning
            // null), else the old object is destroyed and replaced. E.g. with a sword on point 0,
            // asking for the sword again returns null; asking for an axe destroys the sword,
            // leaves the name list as just the axe, and attaches it.
            if (m_DicModelHangPoint.ContainsKey(T_AvatarPos[index].name))
            {
                if (m_ModelNameList.Contains(modelName)) return null;
                m_ModelNameList.Clear();
                m_ModelNameList.Add(modelName);
                Destroy(m_DicModelHangPoint[T_AvatarPos[index].name]);
                m_DicModelHangPoint.Remove(T_AvatarPos[index].name);

                obj = CreateObj(modelName, T_AvatarPos[index]);
                m_DicModelHangPoint.Add(T_AvatarPos[index].name, obj);
            }
            else
            {
                // A new hang point adds to the name list without clearing it, and its entry is
                // stored even when CreateObj returned null.
                m_ModelNameList.Add(modelName);
                obj = CreateObj(modelName, T_AvatarPos[index]);
                m_DicModelHangPoint.Add(T_AvatarPos[index].name, obj);
            }
        }
        else
        {    
            // The first attachment skips the name checks; a null result leaves both collections
            // untouched.
            obj = CreateObj(modelName, T_AvatarPos[index]);
            if (obj == null) return null;
            if (!m_ModelNameList.Contains(modelName)) m_ModelNameList.Add(modelName);
            if (!m_DicModelHangPoint.ContainsKey(T_AvatarPos[index].name))
                m_DicModelHangPoint.Add(T_AvatarPos[index].name, obj);
        }
        // lightKey 0 leaves the new object's glow as it is here, while SetChangeHeroModel passes 0
        // on and so clears the glow.
        if (obj && lightKey != 0)
        {
            OpenFlowLight(obj, lightKey);
        }
        return obj;

    }

    private GameObject CreateObj(string modelName,Transform parent)
    {    
        // An empty name empties the hang point instead, destroying all its children, and yields
        // null.
        if (String.IsNullOrEmpty(modelName))
        {        
            NGUITools.DestroyChildren(parent);
            return null;
        }
        GameObject obj = (GameObject)ITwLoader.LoadAsset("prefab", modelName);
        if (obj == null) return null;
        GameObject obj1 = GameObject.Instantiate(obj);
        obj1.transform.parent = parent.transform;
        obj1.transform.localPosition = Vector3.zero;
        obj1.transform.localRotation = Quaternion.identity;
        obj1.transform.localScale = Vector3.one;
        return obj1;
    }

    public GameObject CreateActionTrail(string prefabName,int index = 0)
    {
        return CreateObj(prefabName, T_AvatarPos[index]);
    }

    // 设置 模型的可见性
    public void SetChangeHeroModel(string bodyModelName,int lightKey = 0)
    {
        // With no dictionary entries nothing changes. An unknown name shows the first listed body
        // and hides the rest; a known name shows its matching entry and hides the others.
        if (m_DicHeroBody.Count <= 0) return;
        GameObject body = null;
        if (!m_DicHeroBody.ContainsKey(bodyModelName))
        {
            body = m_HeroBodyList[0].modelPrefab;
            for (int i = 1; i < m_HeroBodyList.Count; i++)
            {
                m_HeroBodyList[i].modelPrefab.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < m_HeroBodyList.Count; i++)
            {
                ModelPart temp = m_HeroBodyList[i];
                if (temp.modelName == bodyModelName)
                {
                    body = temp.modelPrefab;
                }
                else
                {
                    m_HeroBodyList[i].modelPrefab.SetActive(false);
                }
            }

        }
        if (body)
        {
            body.SetActive(true);
            // lightKey 0 reaches CloseLight, so the shown body always has its glow set or reset.
            OpenFlowLight(body, lightKey);
        }

    }
    // ------------------------Flash Light---------------------------
    private void Update()
    {
        // m_flashtimeTotal starts at 0, so one reset runs m_Flashtime seconds after load. Each
        // DamageFlashEffect restarts the count, and with 0.15 the flash clears on the first frame
        // where the summed deltas reach 0.15.
        if( m_flashtimeTotal < m_Flashtime )
        {
            m_flashtimeTotal += Time.deltaTime;
            if( m_flashtimeTotal >= m_Flashtime )
            {
                SetMaterial( false );
            }
        }
    }

    public void DamageFlashEffect()
    {
        m_flashtimeTotal = 0 ;
        SetMaterial(true);
    }

    /// <summary>
    /// Black is the off state. Only active children are found, so hidden bodies keep whatever color
    /// they last had.
    /// </summary>
    private void SetMaterial( bool isOpenFlash )
    {
        SkinnedMeshRenderer[] skinnedMeshRenderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        Color color = isOpenFlash ? cFlashColor : Color.black;
        
        for ( int index = 0 ; index < skinnedMeshRenderers.Length ; index++ )
        {
            SkinnedMeshRenderer skin = skinnedMeshRenderers[ index ];

            skin.material.SetColor( "_FlashColor", color );
        }

        if( skinnedMeshRenderers.Length > 0 )
            return;

        MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

        for (int index = 0; index < meshRenderers.Length; index++)
        {
            MeshRenderer skin = meshRenderers[index];

            skin.material.SetColor("_FlashColor", color);
        }
    }

    /// <summary>
    /// Parses four comma-separated 0–255 integers as r,g,b,a; e.g. "255,128,0,255" gives (1, 0.502,
    /// 0, 1). Fewer than four parts yield white, extra parts are ignored, and a non-numeric part
    /// makes Convert.ToInt16 throw FormatException.
    /// </summary>
    private static Color ToColorNumber( string colorstr )
    {
        string[] colorList = colorstr.Split(',');
        
        if( colorList.Length < 4 )
            return Color.white;

        return new Color
            {
                r = Convert.ToInt16(colorList[0]) / 255f,
                g = Convert.ToInt16(colorList[1]) / 255f,
                b = Convert.ToInt16(colorList[2]) / 255f,
                a = Convert.ToInt16(colorList[3]) / 255f
            };
    }

    // ------------------------Call Back---------------------------
    public void SetActionCallBack(Action<string> callback)
    {
        this.onActionCallBack = callback;
    }

    public void OnActionCallBack(string str)
    {
        if( onActionCallBack != null )
            onActionCallBack.Invoke( str );
    }

    public void SetActionFinish(Action<int,int> callback)
    {
        this.onActionFinish = callback;
    }

    /// <summary>
    /// Called by AnimatorEvent on each state exit with the Animator object's instance id and the
    /// state's fullPathHash.
    /// </summary>
    public void OnActionFinish(int instanceId, int actionHash)
    {
        if (onActionFinish != null)
            onActionFinish.Invoke(instanceId, actionHash);
    }
    // ---------------------------Light Shader----------------------------
    private List<Renderer> _listShaderModels;
    /// <summary>
    /// Built once, on first access, from the skinned renderers present then; later attachments or
    /// body swaps are not added.
    /// </summary>
    public List<Renderer> listShaderModels
    {
        get
        {
            if ( _listShaderModels == null)
            {
                SkinnedMeshRenderer[] skin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
                _listShaderModels = new List<Renderer>();
                for (int i = 0; i < skin.Length; i++)
                { 
                    _listShaderModels.Add(skin[i]);
                }
            } 
            return _listShaderModels;
        }
    }
    public bool mOpenLight = false;
    private Action<string> onActionCallBack;
    private Action<int, int> onActionFinish;

    public void OpenFlowLight(GameObject obj,int key)
    {
        OpenFlowLight(GetModelRenderer(obj), key);

    }

    public void OpenFlowLight(int key)
    {
        OpenFlowLight(listShaderModels, key);
    }

    public static string sLightShader
    {
        get { return TwKVconfig.GetStrById(131); }
    }
    /// <summary>
    /// Key 0 clears the glow. Otherwise the key's config string is split on ';' into color and
    /// power, e.g. "255,0,0,255;2" gives red at power 2; with fewer than two parts power stays 0,
    /// which also clears the glow.
    /// </summary>
    public static void OpenFlowLight(List<Renderer> renderers,int key)
    {
        if( key == 0)
        {
            CloseLight(renderers);
            return;
        }
     
        String lightStr = TwKVconfig.GetStrById(key);
        Color color = Color.white;
        float power = 0f;
        string[] list = lightStr.Split(';');
        if( list.Length > 1)
        {
            color = ToColorNumber(list[0]);
            power = Convert.ToSingle(list[1]);
        }
        OpenFlowLight(renderers, color, power);
    }

    public static void CloseLight(GameObject model)
    {
        CloseLight(GetModelRenderer(model));
    }

    public static List<Renderer> GetModelRenderer(GameObject model)
    {  
        List<Renderer> listRenderer = new List<Renderer>();
        SkinnedMeshRenderer[] modelSkins = model.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (modelSkins.Length <= 0)
        {
            MeshRenderer[] modelMesh = model.transform.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < modelMesh.Length; i++)
            {
                listRenderer.Add(modelMesh[i]);
            } 
        }
        else
        {
            for (int i = 0; i < modelSkins.Length; i++)
            {
                listRenderer.Add(modelSkins[i]);
            }
        }
        return listRenderer;
    }

    public static void OpenFlowLight(List<Renderer> renderers,Color color,float power = 2)
    {
        if(power == 0)
        {
            CloseLight(renderers);
            return;
        }
        for (int i = 0; i < renderers.Count; i++)
        {  
            renderers[i].material.SetFloat("_LightUp", power);
            renderers[i].material.SetColor("_Color", color);
        }
    }

    public static void CloseLight( List<Renderer> renderers)
    {
        for (int i = 0; i < renderers.Count; i++)
        { 
            renderers[i].material.SetFloat("_LightUp", 0);
            renderers[i].material.SetColor("_Color", Color.white);
        }
    }
}

[Serializable]
public class ModelPart
{
    public string modelName;
    public GameObject modelPrefab;
}
