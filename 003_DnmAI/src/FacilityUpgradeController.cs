/*
 * Shows the upgrade panel for one facility, comparing its current level with the next and enabling
 * the upgrade button only when every requirement is met. The facility comes from OnShow, and
 * UpdateItemInfo fills the panel from it. A click sends an upgrade request. The response refreshes
 * the panel and, for result value 500, plays effects on both icons, fades in a level-up banner,
 * and then may open FacilityUpgradeList. The background collider and UIHelper.UseClick are
 * switched off while effects run and back on once the banner appears.
 */
using System;
using System.Collections.Generic;

using DivinaMProtocol;
using DivinaMProtocol.Territory;

using Galnevia.Common;

using UnityEngine;

public class FacilityUpgradeController : UIViewContainer
{
    public UILabel nameField;
    public UILabel nextNameField;
    public UILabel nowContextField;
    public UILabel nextContextField;
    public UILabel NowRequireLevel;
    public UILabel NextRequireLevel;
    public UIButton upgradeBtn;
    public UISimpleList materialList;
    public FacilityItemRenderer facilityIcon;
    public FacilityItemRenderer nextFacilityIcon;
    public UILabel costField;
    public MotionCursor arrowCursor;
    /// <summary>
    /// Facility being shown. OnShow sets it either directly or through a FacilityType lookup, and
    /// every later refresh, request and popup reads it.
    /// </summary>
    private FacilityItem currentItem;
    public GameObject colliderObject;
    /// <summary>
    /// Effect instances spawned by PlayEffect over the current and next icons. They are kept so
    /// they can be destroyed on replay, on finish or when the view hides.
    /// </summary>
    private GameObject EffectObject;
    private GameObject NextEffectObject;
    public UISprite spriteLevelUp;

    public override string Title
    {
        get
        {
            return ConstDataUtil.GetUIText(541);
        }
    }


    protected override void Awake()
    {
        // The collider is active only while the level-up banner shows, so a background tap can cut
        // the fade short.
        UIEventListener.Get(colliderObject).onClick += OnBackgroundClick;    
        UIEventListener.Get(upgradeBtn.gameObject).onClick += UpgradeClickHandler;
        materialList.IsAutoHide = false;
        base.Awake();
    }    

    protected override void OnShow(object info)
    {
        // Info may be the item itself or a facility type resolved through the territory module.
        // Any other value leaves currentItem as it was and only logs a warning.
        if(info is FacilityItem)
        {
            currentItem = info as FacilityItem; 
        }
        else if(info is FacilityType)
        {
            currentItem = ModuleBase<TerritoryModule>.Instance.FindFacility((FacilityType)info); 
        }

        if(currentItem != null)
        {
            UpdateItemInfo();
        }
        else
        {
            Debug.LogWarning("顯示失敗, 傳入的資料不正確");
        }
        // Each showing starts with the banner and the skip collider off.
        NGUITools.SetActive(spriteLevelUp.gameObject, false);
        this.colliderObject.SetActive(false);
    }

    protected override void OnHideLater()
    {
        if (EffectObject != null)
        {
            NGUITools.Destroy(EffectObject);
        }
        if (NextEffectObject != null)
        {
            NGUITools.Destroy(NextEffectObject);
        }
    }

    protected override void OnHide()
    {
        NGUITools.SetActive(spriteLevelUp.gameObject, false);
        this.colliderObject.SetActive(false);
    }

    // Helpers
    private void UpdateItemInfo()
    { 
        //升等資料
        bool isMaterialAvailable = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold >= currentItem.NowLevelData.n_DEVCOST;
        // The gold check above uses the current level's n_DEVCOST, which is the price of the next
        // upgrade. Row n_ID of data set 524 supplies the name and tip text.
        DEVELOPLAB_NAME data = ConstDataUtil.DataReader.GetRow<DEVELOPLAB_NAME>(524, currentItem.NowLevelData.n_ID);
        nowContextField.text = data.s_TIP;
        // UI text 921 carries a $V1 placeholder that is replaced with the required player level.
        NowRequireLevel.text = ConstDataUtil.GetUIText(921).Replace("$V1", currentItem.NowLevelData.n_PLAYERLV.ToString());
        nameField.text = data.s_NAME;
        facilityIcon.Data = currentItem;

        // A shallow copy raised by one level previews the next level for the icon and supplies its
        // required player level. currentItem keeps its own level. The copy is built even at max
        // level.
        FacilityItem nextItem = currentItem.ShallowCopy();
        nextItem.UpdateLevel(nextItem.Level + 1);
        nextFacilityIcon.Data = nextItem;
        bool unlockable = true;
        if (!currentItem.IsMaxLevel)
        {
            DEVELOPLAB_NAME nextData = ConstDataUtil.DataReader.GetRow<DEVELOPLAB_NAME>(524,
                    currentItem.GetDataByLevel(currentItem.Level + 1).n_ID);
            
            // The player level must be at least the next level's n_PLAYERLV. For example, a
            // requirement of 20 with the player at 18 paints the label red and later blocks the
            // button.
            bool isLevelVaild = nextItem.NowLevelData.n_PLAYERLV <= ModuleBase<PlayerDataModule>.Instance.Level;
            nextContextField.text = nextData.s_TIP;
            NextRequireLevel.text = ConstDataUtil.GetUIText(921).Replace("$V1", nextItem.NowLevelData.n_PLAYERLV.ToString());
            NextRequireLevel.color = isLevelVaild ? Color.black : Color.red;
            nextNameField.text = nextData.s_NAME;
            //升級資料
            costField.text = currentItem.NowLevelData.n_DEVCOST.ToString();
            costField.color = isMaterialAvailable ? Color.white : Color.red;
            List<MaterialData> mtlist = currentItem.ListMaterials();
            materialList.DataProvider = mtlist;
            materialList.Invalidate(true);
            materialList.Refresh(true);

            NGUITools.SetActive(arrowCursor.gameObject, true);

            // When n_DEVTYPE_NEED is positive, it names a facility type that must reach
            // n_DEVLV_NEED. If that facility is not found, the prerequisite counts as met.
            FacilityItem facitem = currentItem.NowLevelData.n_DEVTYPE_NEED > 0 ? ModuleBase<TerritoryModule>.Instance.FindFacility((FacilityType)currentItem.NowLevelData.n_DEVTYPE_NEED) : null;
            unlockable = (facitem == null || facitem.Level >= currentItem.NowLevelData.n_DEVLV_NEED);
            // Requirements are checked in order: prerequisite, gold, every material, then player
            // level. The first one that fails leaves unlockable false.
            if (unlockable)
            {
                unlockable = isMaterialAvailable;
            }

            if (unlockable)
            {
                // This reads the renderers filled by the Refresh above. A renderer holding no data
                // reports itself available.
                foreach (MaterialDataItemRenderer item in materialList.ListItemRenderers())
                {
                    if (!item.IsAvaiable)
                    {
                        unlockable = false;
                        break;
                    }
                }
            }

            if (unlockable)
            {
                unlockable = isLevelVaild;
            }
        }
        else
        {
            // At max level the next-level fields and the cost are blanked, the material list is
            // emptied and the arrow is hidden. The button is always disabled.
            nextContextField.text = string.Empty;
            NextRequireLevel.text = string.Empty;
            nextNameField.text = string.Empty;
            
            //升級資料
            costField.text = string.Empty;
            materialList.DataProvider = null;
            NGUITools.SetActive(arrowCursor.gameObject, false);

            unlockable = false;
        }
        upgradeBtn.isEnabled = unlockable;
    }

    //UI按鈕消息
    private void UpgradeClickHandler(GameObject go)
    {
        // The request carries only the facility type, narrowed to short. The response is routed to
        // UpdateLevelHandler.
        FacilityUpgradeReq info = new FacilityUpgradeReq();
        info.m_iUpgradeFacilityType = (short)currentItem.Type;
        ModuleBase<TerritoryModule>.Instance.SendCommand(info, UpdateLevelHandler);
    }

    //封包回傳
    private void UpdateLevelHandler(ServerServiceEvent evt)
    {
        // The panel is refreshed from module data before the result is checked, whatever the
        // response.
        UpdateItemInfo();

        FacilityUpgradeRes res = evt.data as FacilityUpgradeRes;
        if( res != null)
        {
            // Effects and recipe checks run only for result value 500. Clicks are turned off here
            // and turned back on in PlayLevelupEffect.
            if ((int)res.iResultValue == 500)
            {
                UIHelper.UseClick = false;

                //更新等級
                if (!this.PlayEffect())
                {
                    // PlayEffect returns true only when the current-icon effect will call
                    // OnEffectFinish, which shows the banner. Otherwise the banner is shown right
                    // away.
                    PlayLevelupEffect();
                }

                //判斷是否增加了新的配方
                if (currentItem.Type == FacilityType.Craft1 
                    || currentItem.Type == FacilityType.Craft2
                    || currentItem.Type == FacilityType.Craft3)
                {
                    // For workshop facilities, each recipe available at the new level is passed to
                    // CheckWorkShopItemIsNew.
                    List<WorkshopItem> hasDataItem = ModuleBase<TerritoryModule>.Instance.ListWorkShopItemByTypeInNowLv(currentItem.Type);
                    foreach (var item in hasDataItem)
                    {
                        ModuleBase<PlayerDataModule>.Instance.CheckWorkShopItemIsNew(item.dataRef.n_ID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the same effect prefab under the next-level icon and under the current icon, each at
    /// (-146, -212), after destroying any earlier instance. An instance without a "source" child is
    /// destroyed at once. Only the current icon's tween gets the finish callback, so the return
    /// value depends on that second instance alone.
    /// </summary>
    private bool PlayEffect()
    {
        if (NextEffectObject != null)
        {
            NGUITools.Destroy(NextEffectObject);
        }
        GameObject effectPrefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_008_FX_01"), true);
        if (effectPrefab != null)
        {
            //特效
            NextEffectObject = NGUITools.AddChild(nextFacilityIcon.gameObject, effectPrefab);
            if (NextEffectObject != null)
            {
                NextEffectObject.transform.localPosition = new Vector3(-146.0f, -212f, 0.0f);
                GameObject source = this.NextEffectObject.FindInChild("source");
                if (source != null)
                {
                    TweenEffect tf = source.GetComponentInChildren<TweenEffect>();
                    tf.Execute();
                }
                else
                {
                    NGUITools.Destroy(NextEffectObject);
                }
            }
        }

        if (EffectObject != null)
        {
            NGUITools.Destroy(EffectObject);
        }
        effectPrefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_008_FX_01"), true);
        if (effectPrefab != null)
        {
            //特效
            EffectObject = NGUITools.AddChild(facilityIcon.gameObject, effectPrefab);
            if (EffectObject != null)
            {
                EffectObject.transform.localPosition = new Vector3(-146.0f, -212f, 0.0f);
                GameObject source = this.EffectObject.FindInChild("source");
                if (source != null)
                {
                    TweenEffect tf = source.GetComponentInChildren<TweenEffect>();
                    tf.Execute(this.OnEffectFinish);
                    return true;
                }
                else
                {
                    NGUITools.Destroy(EffectObject);
                }
            }
        }
        return false;
    }

    private void OnEffectFinish(IOperation op)
    {
        // Removes both effect instances and moves on to the level-up banner.
        NGUITools.Destroy(EffectObject);
        NGUITools.Destroy(NextEffectObject);
        PlayLevelupEffect();
    }

    private void PlayLevelupEffect()
    {
        NGUITools.SetActive(spriteLevelUp.gameObject, true);
        // Fades the banner's alpha to 1 over one second. Setting from to 0 and sampling at 0 makes
        // it start fully transparent instead of at its current alpha.
        TweenAlpha ta = TweenAlpha.Begin(spriteLevelUp.gameObject, 1.0f, 1.0f);
        ta.from = 0;
        ta.Sample(0, false);
        // The true flag makes the finish handler fire once. Enabling the collider lets a
        // background tap end the banner early.
        EventDelegate.Add(ta.onFinished, TweenEndHandler, true);
        this.colliderObject.SetActive(true);
        UIHelper.UseClick = true;
    }

    private void OnBackgroundClick(GameObject obj)
    {
        NGUITools.SetActive(spriteLevelUp.gameObject, false);
        this.colliderObject.SetActive(false);
        // Skipping runs the same ending as a finished fade.
        TweenEndHandler();
    }

    /// <summary>
    /// Hides the banner and collider. For the three craft types and the medicinal type it then pops
    /// up the upgrade list with the current item; other types just stop here.
    /// </summary>
    private void TweenEndHandler()
    {
        NGUITools.SetActive(spriteLevelUp.gameObject, false);
        this.colliderObject.SetActive(false);

        //升級
        if (currentItem.Type == FacilityType.Craft1
            || currentItem.Type == FacilityType.Craft2
            || currentItem.Type == FacilityType.Craft3
            || currentItem.Type == FacilityType.Medicinal)
        {
            Singleton<UIManager>.Instance.Popup(UIName.FacilityUpgradeList, currentItem);
        }
    }
}
