/*
 * Enumerations and one progress delegate used by the mesh-combining code in this namespace: output
 * targets, which objects may be combined, renderer kind, lightmap UV handling, log and validation
 * levels, and texture packing. MB_OutputOptions and MB2_OutputOptions share names in a different
 * order, so their integer values do not match; bakeIntoPrefab is 0 in one and 2 in the other.
 */
using UnityEngine;

/// <summary>
/// MB2插件用到的枚举
/// </summary>
namespace DigitalOpus.MB.Core{
	/// <summary>
	/// 选择处理mesh合并的类型
	/// </summary>
	public enum MB_OutputOptions
	{
		bakeIntoPrefab,
		bakeMeshsInPlace,
		bakeTextureAtlasesOnly,
		bakeIntoSceneObject,
	}
	
	/// <summary>
	/// 合并的选择
	/// </summary>
	public enum MB_ObjsToCombineTypes
	{
		prefabOnly,
		sceneObjOnly,
		dontCare,
	}
	
	public enum MB_RenderType {
		meshRenderer,
		skinnedMeshRenderer,
	}
	
	public enum MB2_OutputOptions
	{
		bakeIntoSceneObject,
		bakeMeshAssetsInPlace,
		bakeIntoPrefab,
	}
	
	public enum MB2_LightmapOptions
	{
		preserve_current_lightmapping,  //保存当前光线贴图
		ignore_UV2,                     //忽略第二组UV
		copy_UV2_unchanged,             //UV2不变
		generate_new_UV2_layout,        //生成新的UV贴图
	}
	
	/// <summary>
	/// Levels are declared from least to most verbose, so their numeric order ranks verbosity.
	/// </summary>
	public enum MB2_LogLevel { none, error, warn, info, debug, trace }

	public enum MB2_ValidationLevel { none, quick, robust }
	
	public enum MB2_PackingAlgorithmEnum {
		UnitysPackTextures,
		MeshBakerTexturePacker,
	}

	public delegate void ProgressUpdateDelegate(string msg, float progress);
}
