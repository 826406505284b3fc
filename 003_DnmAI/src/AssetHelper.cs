/*
 * Builds relative asset-bundle paths as folder prefix plus name plus the ".unity3d" extension, and
 * gathers path lists for actors, weapons, mobs, scenes and drama messages. Loaders such as
 * Actor3DLoader queue these lists, and the model path built here is also the key used to fetch the
 * model afterwards. Most single-path methods go through GetAssetRes and return null for an empty
 * name. The list methods skip or include entries depending on whether the table rows they read
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AssetHelper
{
    public const string RESOURCE_LOADING_MARK = "LoadingMark";
    public const string RESOURCE_ACTOR_LOADING_MARK = "ActorLoadingMark";
    const string ASSET_EXTENSITION = ".unity3d";

    public static IAssetToken LoadMapTexture(int worldID)
    {
        // Returns null when the world ID is unknown; otherwise the path comes from the world's
        // model ID.
        var item = ModuleBase<WorldModule>.Instance.FindWorldByID(worldID);
        if (item == null)
        {
            // error
            return null;
        }
        string assetPath = AssetHelper.GetMapPath(item.DataRef.s_MODEL_ID);
        return Singleton<AssetManager>.Instance.LoadAsset(assetPath, AssetType.UNITY_ASSET);
    }

    public static string GetMapPath(string path)
    {
        return GetAssetRes("Map/", path);
    }

    public static string GetModelPath(string path)
    {
        return GetAssetRes("Actor/", path);
    }

    public static string GetBGMPath(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        // Music files use ".mp3" instead of the bundle extension and return null for an empty
        // name.
        return "BGM/" + path + ".mp3";
    }

    public static string GetChestPath(int cardID, int textureID = 0)
    {
        string name = ConstDataUtil.GetChestIcon(cardID, textureID);
        // Returns null when the table gives no icon name for this card and texture.
        if (string.IsNullOrEmpty(name))
            return null;
        return "Chest/" + name + AssetHelper.ASSET_EXTENSITION;
    }

    public static string GetSceneSettingPath(string sceneName)
    {
        return GetAssetRes("RenderSettings/", sceneName);
    }

    public static string GetScenePath(string sceneName)
    {
        return GetAssetRes("Scenes/", sceneName);
    }

    public static string GetSceneLightProbePath(string sceneName)
    {
        return GetAssetRes("LightProbes/", sceneName);
    }

    public static string GetGachaEffectPath(string path)
    {
        return GetAssetRes("Gacha/GachaEffect/", path);
    }
    
    public static string GetIconPath(string iconName)
    {
        return GetAssetRes("Icon/", iconName);
    }

    public static string GetPathName(string path)
    {
        // Strips everything up to the first '/' and from the last '.', so "Actor/Hero.unity3d"
        // gives "Hero" and "UI/Atlas/X.unity3d" gives "Atlas/X". A path with no '.' gives a
        // negative length and Substring throws.
        int start = path.IndexOf("/") + 1;
        return path.Substring(start, path.LastIndexOf(".") - start);
    }

    public static string GetSoundPath(string name)
    {
        return GetAssetRes("Sound/", name);
    }

    public static string GetVoicePath(string name)
    {
        return GetAssetRes("Voice/", name);
    }

    public static string GetWorldTreePath(byte skillGroup)
    {
        // The group is zero-padded to two digits, so group 3 gives
        // "Texture/U_MAIN_035_03.unity3d".
        return GetTexture(string.Format("U_MAIN_035_{0:00}", skillGroup));
    }

    public static string GetTexture(string name)
    {
        return GetAssetRes("Texture/", name);
    }

    public static string GetFX(string path)
    {
        return GetAssetRes("FX/", path);
    }

    public static string GetEffect(string path)
    {
        return GetAssetRes("Effect/", path);
    }

    public static string GetAssetRes(string sPath, string sName)
    {
        // An empty name yields null rather than a bare folder path, which callers such as
        // GetSceneDataPaths check for.
        if (string.IsNullOrEmpty(sName))
            return null;
        return sPath + sName + AssetHelper.ASSET_EXTENSITION;
    }

    public static string GetWeaponPath(string weaponName)
    {
        return GetAssetRes("Weapon/", weaponName);
    }

    public static string GetActorTexture(string modelName, int grade)
    {
        // The model name is both the folder and the prefix: ("M01", 2) gives
        // "ActorTexture/M01/M01_2.unity3d".
        return string.Format("ActorTexture/{0}/{0}_{1}", modelName, grade) + AssetHelper.ASSET_EXTENSITION;
    }

    /// <summary>
    /// 取得武器貼圖路徑
    /// </summary>
    /// <param name="weaponData"></param>
    /// <returns></returns>
    public static string GetWeaponTexture(ITEM_DATA weaponData)
    {
        if (weaponData == null)
            return null;
        // A weapon's texture name joins s_WEP_MODEL and n_WEP_TEXTURES with an underscore.
        return "WeaponTexture/" + weaponData.s_WEP_MODEL + "_" + weaponData.n_WEP_TEXTURES + AssetHelper.ASSET_EXTENSITION;
    }

    public static string GetActorAnimationPath(string name)
    {
        return GetAssetRes("ActorAnimation/", name);
    }

    public static List<string> GetSceneDataPaths(int sceneID)
    {
        sceneID = ConstDataUtil.FullToHalf(sceneID);

        List<string> assets = new List<string>();
        // An unknown scene ID returns an empty list.
        SCENE sceneData = ConstDataUtil.GetRowData<SCENE>(ConstDataTables.SCENE, sceneID);
        if (sceneData != null)
        {
            string scenePath = AssetHelper.GetScenePath(sceneData.s_MODLE_ID);
            if (!string.IsNullOrEmpty(scenePath))
                assets.Add(scenePath);

            string settingPath = AssetHelper.GetSceneSettingPath(sceneData.s_MODLE_ID);
            if (!string.IsNullOrEmpty(settingPath))
                assets.Add(settingPath);

            string lightProbePath = AssetHelper.GetSceneLightProbePath(sceneData.s_MODLE_ID);
            if (!string.IsNullOrEmpty(lightProbePath))
                assets.Add(lightProbePath);

            // The music path is added without a check, so an empty s_MUSIC puts a null entry in
            // the list.
            assets.Add(GetBGMPath(sceneData.s_MUSIC));
        }
        return assets;
    }

    public static List<string> GetSceneFXPaths(RenderSettingsData setting)
    {
        List<string> assets = new List<string>();
        if (setting != null && setting.m_ListSceneFx != null)
        {
            foreach (var fxName in setting.m_ListSceneFx)
            {
                // Empty FX names are skipped; a null setting or FX list returns an empty list.
                if (string.IsNullOrEmpty(fxName))
                    continue;

                assets.Add(GetAssetRes("SceneFX/", fxName));
            }
        }
        return assets;
    }

    public static List<string> GetActorPaths(string model, int textureID = 0)
    {
        // A negative texture ID is clamped to 0.
        textureID = Mathf.Max(textureID, 0);
        return new List<string>() {
            GetModelPath(model), 
            GetActorTexture(model, textureID)
        };
    }

    public static List<string> GetActorPaths(BaseCard card)
    {
        // A card with n_TEXTURES of 0 or more loads only its own texture; a negative value loads
        // every texture from TextureID up to n_TEXTURE_MAX.
        if (card.Data.n_TEXTURES >= 0)
        {
            return GetActorPaths(card.Data.s_MODEL, card.TextureID);
        }
        return GetActorPaths(card.Data.s_MODEL, card.TextureID, card.Data.n_TEXTURE_MAX);
    }

    public static List<string> GetActorPaths(string model, int textureFrom, int textureTo)
    {
        List<string> path = new List<string>();
        path.Add(GetModelPath(model));
        textureFrom = Mathf.Max(textureFrom, 0);
        textureTo = Mathf.Max(textureTo, 0);
        // The range is inclusive and both ends are clamped to 0: 0 to 2 adds the model plus three
        // textures, and From greater than To adds only the model.
        for (int i = textureFrom; i <= textureTo; i++)
        {
            path.Add(GetActorTexture(model, i));
        }
        return path;
    }

    public static List<string> GetDramaPaths(DramaItem item, bool includeActor = true)
    {
        if (item.Messages == null)
        {
            // Messages being null returns null rather than an empty list.
            return null;
        }

        List<string> fileArray = new List<string>();
        foreach (var message in item.Messages)
        {
            // Only messages with a speaker model add that speaker's mob and weapon paths; repeated
            // speakers and music are added again, not merged.
            if (includeActor && !string.IsNullOrEmpty(message.SpeakerModel))
            {
                var modelPaths = GetMobPaths(message.SpeakerMobData);
                if (modelPaths != null)
                {
                    fileArray.AddRange(modelPaths);
                }

                var weaponPaths = GetWeaponPaths(message.SpeakerMobData.n_DF_WEAPON);
                if (weaponPaths != null)
                {
                    fileArray.AddRange(weaponPaths);
                }
            }

            //讀取背景音樂
            if (!string.IsNullOrEmpty(message.BGMPath))
            {
                fileArray.Add(GetBGMPath(message.BGMPath));
            }
        }
        return fileArray;
    }

    public static List<string> GetMobPaths(MOB_DATA data)
    {
        return new List<string>() { 
            GetModelPath(data.s_MODEL), 
            GetActorTexture(data.s_MODEL, Mathf.Min(data.n_TEXTURES, data.n_MOB_MAX))
        };
    }

    public static List<string> GetWeaponPaths(int weaponID)
    {
        List<string> path = new List<string>();
        weaponID = ConstDataUtil.FullToHalf(weaponID);
        ITEM_DATA weaponData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);
        if (weaponData != null)
        {
            path.Add(GetWeaponPath(weaponData.s_WEP_MODEL));
            path.Add(GetWeaponTexture(weaponData));
        }
        return path;
    }

    public static string GetComicTemplatePath(ComicType type)
    {
        string path = "ComicTemplate/";

        switch (type)
        {
            case ComicType.Type1:
                path += "Comic_3_1";
                break;
            case ComicType.Type2:
                path += "Comic_3_2";
                break;
            case ComicType.Type3:
                path += "Comic_5_1";
                break;
            case ComicType.Type4:
                path += "Comic_5_2";
                break;
            case ComicType.Type5:
                path += "Comic_5_3";
                break;
            case ComicType.Type6:
                path += "Comic_6_1";
                break;
            case ComicType.Type7:
                path += "Comic_6_2";
                break;
            case ComicType.Type8:
                path += "Comic_6_3";
                break;
        }

        // A type with no case gives "ComicTemplate/.unity3d".
        return path + ASSET_EXTENSITION;
    }

    public static string GetMapIconPath(string modelName)
    {
        return GetIconPath("ICON_" + modelName);
    }

    public static string GetUI(string name)
    {
        return GetAssetRes("UI/", name);
    }

    public static string GetConstDataPath(string path)
    {
        // Unlike GetAssetRes, this does not check for an empty name.
        return "pcz/" + path + ASSET_EXTENSITION;
    }

    public static string GetAtlasPath(string name)
    {
        return GetAssetRes("UI/Atlas/", name);
    }
}
