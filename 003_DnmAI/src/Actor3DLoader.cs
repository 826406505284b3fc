/*
 * Loads a 3D character's model, textures, weapon and any queued extra files through one reusable
 * MultiLoader, then builds an Actor3DAvatar child from the cached model prefab. Each Load overload
 * reduces its input (card, mob row or raw values) to the full Load, which first unloads any
 * previous character, stores the settings, queues paths and starts the loader. On completion
 * CreateActor instantiates and configures the avatar; on error no avatar is built. Either way, the
 * loading indicator is destroyed, the handlers are detached and the caller's callback runs once.
 * Unload undoes all of this and also runs when the component is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Actor3DLoader : MonoBehaviour
{
    public GameObject loadingPrefab;

    private Actor3DAvatar content;
    private int textureFrom;
    private int textureTo;
    private int textureID;
    private int grade;
    private int gender;
    private string model;
    private int weaponID;
    private Action<Actor3DLoader> callback;
    private List<ActorAnimation> preloadAnimations;

    private float scaleRate = 1f;
    private bool isLoaded;

    private GameObject loadingObj;
    private MultiLoader loader;
    private List<string> extraAssets;

    public Actor3DLoader()
    {
        // The loader is created once per component and reused by every Load; Unload stops it
        // rather than replacing it.
        this.loader = new MultiLoader();
        this.loader.UseLoaderCache = true;
    }

    public bool IsDone
    {
        get { return loader.IsDone; }
    }

    public Actor3DAvatar Content
    {
        get { return content; }
    }

    public ActorAnimation CurrentAnimate
    {
        // Reports NONE while no avatar exists, and the setter does nothing in that state.
        get { return content != null ? content.CurrentAnimation : ActorAnimation.NONE; }
        set
        {
            if (content != null)
            {
                content.PlayAnimation(value);
            }
        }
    }

    /// <summary>
    /// 增加在讀取角色資源時，同步讀取的額外檔案
    /// </summary>
    /// <param name="path"></param>
    public void AddExtraAsset(string path)
    {
        // The list is created on first use and handed to the next Load, which appends it to its
        // paths and then drops it.
        if (extraAssets == null)
            extraAssets = new List<string>();
        extraAssets.Add(path);
    }

    /// <summary>
    /// 互動時每次載入後清除以免下次角色讀取出問題
    /// </summary>
    public void CleanExtraAssets()
    {
        extraAssets = null;
    }

    void OnDestroy()
    {
        // Unload is skipped when the asset manager is no longer available.
        if (AssetManager.IsAvaiable)
        {
            this.Unload();
        }
    }

    /// <summary>
    /// 根據卡片資訊來讀取角色
    /// </summary>
    /// <param name="cardItem"></param>
    /// <param name="loadAll">是否不管卡片的貼圖編號而全部讀取(true:全部貼圖 false:使用指定貼圖編號)</param>
    /// <param name="callback"></param>
    /// <param name="preloadAnimations"></param>
    public void Load(BaseCard cardItem, bool loadAll = true, Action<Actor3DLoader> callback = null, List<ActorAnimation> preloadAnimations = null)
    {
        if (cardItem == null)
            return;

        // With loadAll the range runs from 0 to n_TEXTURE_MAX inclusive; otherwise both ends are
        // the card's own TextureID, so one texture loads.
        int textureFrom = 0, textureTo = 0;
        if (loadAll)
        {
            textureTo = cardItem.Data.n_TEXTURE_MAX;
        }
        else
        {
            textureFrom = cardItem.TextureID;
            textureTo = cardItem.TextureID;
        }
        // n_MODEL_RATE is read as a percentage, so 120 gives a scale of 1.2; Rare is passed as the
        // grade and n_TEXTURES as the avatar's texture ID.
        this.Load(cardItem.Data.s_MODEL, cardItem.Data.n_GENDER, textureFrom, textureTo, cardItem.WeaponID, cardItem.Rare, cardItem.Data.n_TEXTURES, cardItem.Data.n_MODEL_RATE / 100f, callback, preloadAnimations);
    }

    /// <summary>
    /// 根據怪物資料來讀取角色
    /// </summary>
    /// <param name="mobData"></param>
    /// <param name="callback"></param>
    /// <param name="preloadAnimations"></param>
    public void Load(MOB_DATA mobData, Action<Actor3DLoader> callback = null, List<ActorAnimation> preloadAnimations = null)
    {
        if (mobData == null)
            return;

        int textureID = mobData.n_TEXTURES;

        // Clamps the texture to the mob's maximum: n_TEXTURES 5 with n_MOB_MAX 3 loads only
        // texture 3. The grade and avatar texture ID below still use the unclamped n_TEXTURES.
        textureID = Mathf.Min(mobData.n_MOB_MAX, textureID);

        this.Load(mobData.s_MODEL, mobData.n_GENDER, textureID, textureID, mobData.n_DF_WEAPON, mobData.n_TEXTURES + 1, mobData.n_TEXTURES, 1, callback, preloadAnimations);
    }

    /// <summary>
    /// 載入角色模型資料
    /// </summary>
    /// <param name="model"></param>        
    /// <param name="callback"></param>
    /// <param name="preloadAnimations"></param>
    public void Load(string model, int gender, int textureFrom, int textureTo, int weaponID, int grade, int textureID, float scaleRate = 1, Action<Actor3DLoader> callback = null, List<ActorAnimation> preloadAnimations = null)
    {
        // Unloading first detaches the previous handlers, stops that load and destroys the old
        // avatar, so a late completion from it cannot build a second character.
        this.Unload();

        this.callback = callback;
        this.model = model;
        this.gender = gender;
        this.textureFrom = textureFrom;
        this.textureTo = textureTo;
        // The stored ID is converted here for CreateActor; GetWeaponPaths does its own conversion
        // on the raw value.
        this.weaponID = ConstDataUtil.FullToHalf(weaponID);
        this.preloadAnimations = preloadAnimations;
        this.textureID = textureID;
        this.scaleRate = scaleRate;
        this.grade = grade;

        List<string> pathList = new List<string>();

        // 載入角色模型與貼圖
        pathList.AddRange(AssetHelper.GetActorPaths(model, textureFrom, textureTo));

        // 載入武器與貼圖
        pathList.AddRange(AssetHelper.GetWeaponPaths(weaponID));

        // 是否還包含其他額外檔案
        if (extraAssets != null)
        {
            pathList.AddRange(extraAssets);
            extraAssets = null;
        }

        if (pathList.Count > 0)
        {
            // 顯示讀圖小雞
            if (loadingObj == null && loadingPrefab != null)
            {
                // 產生顯示讀圖用小雞
                loadingObj = DNMTools.ClonePrefabToParent(loadingPrefab, this.gameObject);
            }

            foreach (string path in pathList)
                loader.AddRelativePath(path);

            // Handlers are attached on every load; the Unload at the start of Load removes the
            // earlier pair so they are not attached twice.
            loader.OnComplete += this.CompleteHandler;
            loader.OnError += this.ErrorHandler;
            loader.Start(3);
        }
        else
        {
            // 資料讀取完畢，產生角色
            this.CompleteHandler();
        }
    }

    private void CompleteHandler()
    {
        // 隱藏讀圖小雞
        if (loadingObj != null)
        {
            NGUITools.Destroy(loadingObj);
            loadingObj = null;
        }

        loader.OnComplete -= this.CompleteHandler;
        loader.OnError -= this.ErrorHandler;

        // Looks the model up under the same path GetActorPaths queued, so the key matches the
        // loaded file.
        GameObject prefab = loader.GetContentFromCache(AssetHelper.GetModelPath(model)) as GameObject;
        this.CreateActor(prefab);
    }

    private void CreateActor(GameObject prefab)
    {
        if (prefab != null)
        {
            var content = NGUITools.AddChild(this.gameObject, prefab);
            // Gives the avatar this object's layer so it is drawn by the same cameras.
            NGUITools.SetLayer(content, this.gameObject.layer);

            this.content = content.AddComponent<Actor3DAvatar>();
            var weaponType = WeaponTypeEnum.ONE;
            var weaponItemData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);
            if (weaponItemData != null)
            {
                // The weapon type comes from the item row's n_TAG and stays ONE when the weapon ID
                // has no row.
                weaponType = (WeaponTypeEnum)weaponItemData.n_TAG;
            }
            // Initialize runs before Grade and EquipWeapon are set, and animations are preloaded
            // only after that.
            this.content.Initialize(this.model, weaponType, gender, textureID, scaleRate);
            this.content.Grade = grade;
            this.content.EquipWeapon(weaponID);

            // 預讀動作
            if (preloadAnimations != null && preloadAnimations.Count > 0)
            {
                foreach (var animationStatus in preloadAnimations)
                {
                    this.content.LoadAnimation(animationStatus);
                }
            }
        }
        else
        {
            // The callback below still fires here, so callers must check Content for null.
            Debug.LogWarning("無法載入角色模型，檔案不存在, model=" + model);
        }

        if (callback != null)
        {
            // The callback is cleared after it runs, so it fires at most once per Load.
            callback(this);
            callback = null;
        }
    }

    /// <summary>
    /// No avatar is built on error; Content is still null from the Unload in Load when the callback
    /// runs.
    /// </summary>
    private void ErrorHandler(string path, string message)
    {
        // 隱藏讀圖小雞
        if (loadingObj != null)
        {
            NGUITools.Destroy(loadingObj);
            loadingObj = null;
        }

        loader.OnComplete -= this.CompleteHandler;
        loader.OnError -= this.ErrorHandler;

        if (callback != null)
        {
            callback(this);
            callback = null;
        }
    }

    /// <summary>
    /// 關閉角色，清除目前角色模型資源
    /// </summary>
    public void Unload()
    {
        loader.OnComplete -= this.CompleteHandler;
        loader.OnError -= this.ErrorHandler;

        // Clearing model and weaponID and destroying the avatar leaves the loader ready for a new
        // Load.
        loader.UnloadAndStop(false);
        model = null;
        weaponID = 0;

        if (content != null)
        {
            content.Unload();
            NGUITools.Destroy(content.gameObject);
            content = null;
        }
    }
}
