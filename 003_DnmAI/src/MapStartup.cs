/*
 * Scene bootstrap: after the base setup it reads the text and constant data files under
 * Application.dataPath, preloads one map effect, then starts the module manager.
 */
using Galnevia.Common;
using UnityEngine;

/// <summary>
/// 地图场景的启动类
/// </summary>
public class MapStartup : GameSystem
{
	/// <summary>
	/// 初始化主控制器
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		ConstDataReader.Instance.ReadData(Application.dataPath + "/ExportAssets/pcz/DN_TEXTDATA_JP.pcz");
		ConstDataReader.Instance.ReadData(Application.dataPath + "/ExportAssets/pcz/DN_CONSTDATA_JP.pcz");

		Singleton<AssetManager>.Instance.LoadAsset(AssetHelper.GetFX("DS_MAP_FX_02"));
		ModuleManager.Instance.Startup();
	}
}
