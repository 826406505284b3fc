using UnityEngine;

/// <summary>
/// Synchronous loads of what the build ships: actor models, actor parts (shadow, HP bars), actor
/// sprite atlases and other pre-built resources. A model already downloaded is taken from the
/// asset cache first.
/// </summary>
public static class ResourcesManager
{
	/// <summary>A resource by its path under the shipped resources; null if none.</summary>
	public static Object LoadPreRes(string path)
	{
		return string.IsNullOrEmpty(path) ? null : Resources.Load(path);
	}

	public static GameObject LoadModelPrefab(string modelName)
	{
		if (string.IsNullOrEmpty(modelName))
		{
			return null;
		}
		GameObject prefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetModelPath(modelName), true);
		return prefab != null ? prefab : LoadPreRes("Actor/" + modelName) as GameObject;
	}

	public static GameObject LoadActorComponent(string name)
	{
		return LoadPreRes("ActorComponent/" + name) as GameObject;
	}

	/// <summary>The atlas on the shipped atlas object of that name; null if none.</summary>
	public static UIAtlas LoadActorAtlas(string atlasName)
	{
		GameObject obj = LoadPreRes("ActorAtlas/" + atlasName) as GameObject;
		return obj != null ? obj.GetComponent<UIAtlas>() : null;
	}
}
