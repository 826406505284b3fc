/*
 * Runs the crafting page for one WorkshopItem. It shows the target, its cost (red when the player
 * lacks gold), the success rate and the material list. Confirm sends a CraftReq and blocks clicks
 * and the button until the server answers. A success or failure then plays effect prefabs on the
 * materials, the target and the page. When the closing effect ends, clicks come back and a
 * background collider lets a tap remove the effects that were kept. On success the crafted
 * product's detail also pops up.
 */
using DivinaMProtocol;
using DivinaMProtocol.Territory;
using UnityEngine;

public class WorkShopController : UIViewContainer
{
    public WorkShopItemRenderer targetIcon;

    public UIListBase materialList;

    public WorkShopEquipmentPanel detailPanel;

    public UILabel costField;

    public DNMText successField;

    public UIButton confirmBtn;

    public GameObject vipContainer;

    public GameObject colliderObject;

    /// <summary>
    /// The recipe being crafted; it is set in OnShow and all other members read it.
    /// </summary>
    private WorkshopItem currentItem;
    /// <summary>
    /// The success and fail effect objects are kept after they finish playing and are only removed
    /// in OnBackgroundClick.
    /// </summary>
    private GameObject successObject;
    private GameObject failObject;
    /// <summary>
    /// Set to -1 at the start of each server reply, so only a successful craft leaves a positive
    /// product ID for SuccessEndHandler.
    /// </summary>
    private int resultProductID;

    private string failFxName = "U_MAIN_006_FX_04";


    public override string Title
    {
        get { return ConstDataUtil.GetUIText(544); }
    }

    protected override void Awake()
    {
        base.Awake();
        materialList.IsAutoHide = false;
        EventDelegate.Add(confirmBtn.onClick, this.ConfirmBtnClickHandler);
        UIEventListener.Get(colliderObject).onClick += this.OnBackgroundClick;
    }

    protected override void OnShow(object info)
    {
        currentItem = info as WorkshopItem;
        if (currentItem != null)
        {
            // Without a WorkshopItem the page goes straight back to the previous one.
            this.UpdateInfo();
            this.UpdateButton();
        }
        else
        {
            UIManager.Instance.OpenPrevPage();
        }

        colliderObject.SetActive(false);
    }

    protected override void OnHideLater()
    {
        materialList.DataProvider = null;
    }

    /// <summary>
    /// 当界面关闭时
    /// </summary>
    protected override void OnHide()
    {
        this.OnBackgroundClick(null);
    }

    /// <summary>
    /// 更新信息显示
    /// </summary>
    private void UpdateInfo()
    {
        targetIcon.Data = currentItem;
        detailPanel.Show(new BaseItem(this.currentItem.itemDataRef));
        costField.text = currentItem.dataRef.n_COSTCOIN.ToString();
        // The cost turns red while the player's gold is below the price.
        costField.color = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold >= currentItem.dataRef.n_COSTCOIN ? Color.white : Color.red;

        // 成功概率
        float successRate = currentItem.dataRef.n_SUCCESS / 100f;
        int addValue = ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo.GetFunctionValue(VIPFunction.BlacksmithRate);
        float addTempValue = addValue / 100f;
        successRate += addTempValue;
        if (successRate >= 100)
        {
            successRate = 100;
        }
        successField.UpdateText(((int)successRate).ToString());

        materialList.DataProvider = currentItem.ListMaterials();
        materialList.Invalidate(true);
        materialList.Refresh(true);
    }

    //当点击确定按钮
    private void ConfirmBtnClickHandler()
    {
        // Clicks and the button stay blocked until an effect finishes or the server returns a
        // result that is neither success nor failure.
        UIHelper.UseClick = false;
        confirmBtn.isEnabled = false;
        CraftReq request = new CraftReq();
        request.m_iCraftID = currentItem.dataRef.n_ID;
        GameServerService.Instance.SendCommand(request, this.ConfirmEndHandler);
    }

    private void ConfirmEndHandler(ServerServiceEvent evt)
    {
        CraftRes response = (CraftRes)evt.data;
        this.resultProductID = -1;
        // A special success passes type 1, which picks the alternate effect prefabs.
        if (response.iResultValue == Response_Result.success_CraftItem || response.iResultValue == Response_Result.success_CraftItem_Special)
        {
            this.resultProductID = response.m_iProduceItemID;
            short type = 0;
            if (response.iResultValue == Response_Result.success_CraftItem_Special)
            {
                type = 1;
            }

            this.PlaySuccessEffect(type);
            Debug.Log(response.m_iProduceItemID);
        }
        else if (response.iResultValue == Response_Result.success_CraftItemFail)
        {
            this.PlayFailEffect();
        }
        else
        {
            UIHelper.UseClick = true;
            this.UpdateButton();
        }

        // Refreshes after every reply so cost color, gold and materials reflect the craft.
        this.UpdateInfo();
    }

    private void PlayMaterialEffect(short successType)
    {
        if (materialList == null || materialList.DataProvider == null || materialList.DataProvider.Count <= 0)
        {
            return;
        }

        string fxName = "U_MAIN_006_FX_01";
        if (successType == 1)
        {
            fxName = "U_MAIN_006_FX_05";
        }

        GameObject tempFxGo = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(fxName), true);
        if (tempFxGo == null)
        {
            return;
        }

        // Matches each data entry to the renderer at the same index, so the data and renderer
        // lists must stay in the same order.
        for (int i = 0; i < materialList.DataProvider.Count; i++)
        {
            MaterialData data = materialList.DataProvider[i] as MaterialData;
            if (data == null)
            {
                continue;
            }

            GameObject fxGo = NGUITools.AddChild(materialList.ListItemRenderers()[i].gameObject, tempFxGo);
            if (fxGo == null)
            {
                continue;
            }

            FXPlayEndDetector detector = fxGo.GetComponent<FXPlayEndDetector>();
            if (detector == null)
            {
                detector = fxGo.AddComponent<FXPlayEndDetector>();
            }
        }
    }

    private void PlayerTargetEffect(short successType)
    {
        if (targetIcon == null)
        {
            return;
        }

        string fxName = "U_MAIN_006_FX_02";
        if (successType == 1)
        {
            fxName = "U_MAIN_006_FX_06";
        }

        GameObject tempFxGo = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(fxName), true);
        if (tempFxGo == null)
        {
            return;
        }

        GameObject fxGo = NGUITools.AddChild(targetIcon.gameObject, tempFxGo);
        if (fxGo == null)
        {
            return;
        }

        FXPlayEndDetector detector = fxGo.GetComponent<FXPlayEndDetector>();
        if (detector == null)
        {
            detector = fxGo.AddComponent<FXPlayEndDetector>();
        }
    }


    /// <summary>
    /// Material and target effects run alongside the page effect, but only the page effect's finish
    /// callback continues the flow. If that prefab cannot be loaded, the finish step runs at once.
    /// </summary>
    private void PlaySuccessEffect(short successType)
    {
        Debug.Log("成功了");
        this.PlayMaterialEffect(successType);
        this.PlayerTargetEffect(successType);

        string fxName = "U_MAIN_006_FX_03";
        if (successType == 1)
        {
            fxName = "U_MAIN_006_FX_07";
        }

        GameObject tempFxGo = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(fxName), true);
        if (tempFxGo == null)
        {
            this.SuccessEndHandler(null);
            return;
        }

        this.successObject = NGUITools.AddChild(this.gameObject, tempFxGo);
        if (this.successObject == null)
        {
            return;
        }

        FXPlayEndDetector detector = this.successObject.GetComponent<FXPlayEndDetector>();
        if (detector == null)
        {
            detector = this.successObject.AddComponent<FXPlayEndDetector>();
        }

        detector.IsDestroyAfterPlayEnd = false;
        // Removing before adding keeps exactly one callback when a detector is reused.
        detector.onFinishCallback -= this.SuccessEndHandler;
        detector.onFinishCallback += this.SuccessEndHandler;
    }

    private void SuccessEndHandler(IOperation op)
    {
        this.OnFXFinish(op);
        // Shows the crafted product and removes the kept effects. After a failure, or a success
        // with no product ID, the effects stay until the background is tapped.
        if (this.resultProductID > 0)
        {
            UIManager.Instance.Popup(UIName.EquipmentDetail, BaseItem.CreateBaseItem(this.resultProductID), false, false, false);
            this.OnBackgroundClick(null);
        }
    }

    /// <summary>
    /// Failure plays only the standard material effect. Its finish re-enables clicks but opens no
    /// popup.
    /// </summary>
    private void PlayFailEffect()
    {
        Debug.Log("失敗了");
        this.PlayMaterialEffect(0);

        GameObject tempFxGo = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(failFxName), true);
        if (tempFxGo == null)
        {
            this.OnFXFinish(null);
            return;
        }

        this.failObject = NGUITools.AddChild(this.gameObject, tempFxGo);
        if (this.failObject == null)
        {
            return;
        }

        FXPlayEndDetector detector = this.failObject.GetComponent<FXPlayEndDetector>();
        if (detector == null)
        {
            detector = this.failObject.AddComponent<FXPlayEndDetector>();
        }

        detector.IsDestroyAfterPlayEnd = false;
        detector.onFinishCallback -= this.OnFXFinish;
        detector.onFinishCallback += this.OnFXFinish;
    }

    /// <summary>
    /// Turning on the collider lets the next background tap clear the kept effect objects.
    /// </summary>
    private void OnFXFinish(IOperation op)
    {
        UIHelper.UseClick = true;
        this.UpdateButton();
        colliderObject.SetActive(true);
    }

    //更新按钮状态
    private void UpdateButton()
    {
        bool canCraft = true;
        // Crafting needs enough gold and every material renderer reporting that it is available.
        // With no current item the button is disabled.
        if (this.currentItem != null)
        {
            canCraft = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold >= currentItem.dataRef.n_COSTCOIN;
            if (canCraft)
            {
                foreach (MaterialDataItemRenderer renderer in materialList.ListItemRenderers())
                {
                    if (!renderer.IsAvaiable)
                    {
                        canCraft = false;
                        break;
                    }
                }
            }
        }
        else
        {
            canCraft = false;
        }

        confirmBtn.isEnabled = canCraft;
    }

    private void OnBackgroundClick(GameObject obj)
    {
        if (this.successObject != null)
        {
            NGUITools.DestroyImmediate(this.successObject);
        }

        if (this.failObject != null)
        {
            NGUITools.DestroyImmediate(this.failObject);
        }

        colliderObject.SetActive(false);
    }
}
