/*
 * Shows the result popup after a completed trade. OnShow takes a TransactionRes, looks up the
 * trade's TRANSACTION row by ID, draws the product from that row through SetIcon and plays a
 * success effect. If the response, the table or the row is missing, it returns and nothing is
 * drawn. SetIcon follows the same steps as the list renderer's product slot and uses
 * TransactionItemRenderer.GetIntensity for the star rank.
 */
using UnityEngine;
using System;
using DivinaMProtocol.Territory;
using DivinaMProtocol;
using Galnevia.Common;

public class TransactionSuccess : UIView
{
    #region Public 字段

    public DNMIcon ItemReward;
    public UISprite SpriteNormalReward;
    public UISprite SpriteBackGroundReward;
    public UISprite SpriteFragment;
    public UILabel LabelMessage;
    public UISprite SpriteCardBackGround;
    public UISprite SpriteIconRank;

    public GameObject SuccessEffectNode;

    #endregion Public 字段

    #region 激活

    protected override void Awake()
    {
        base.Awake();
    }

    #endregion 激活

    #region 显示

    protected override void OnShow(object info)
    {
        // Any info that is not a TransactionRes is ignored.
        TransactionRes res = info as TransactionRes;
        if (res == null)
            return;

        DataTable dt = ConstDataReader.Instance.GetTable("TRANSACTION");
        if (dt == null)
        {
            Debug.Log("Load TRANSACTION Table Failed");
            return;
        }

        TRANSACTION tran = new TRANSACTION();
        tran = dt.GetRow<TRANSACTION>(res.m_iTransactionID);
        if (tran == null)
        {
            return;
        }

        // The icon, ID and amount come from the configured table row, not from the response
        // itself.
        SetIcon((DivinaMProtocol.ExchangeType)tran.n_EXCHANGETYPE,
                     tran.n_EXCHANGE,
                     tran.n_EXCHANGENUMBER);

        PlaySuccessEffect();
    }

    #endregion 显示

    #region

    private void SetIcon(DivinaMProtocol.ExchangeType type, int param, int num)
    {
        // For types other than Item, Card and Fragment the amount stands in for the ID, matching
        // how the list renderer draws the same product.
        if (type != DivinaMProtocol.ExchangeType.Item
          && type != DivinaMProtocol.ExchangeType.Card
          && type != DivinaMProtocol.ExchangeType.Fragment)
        {
            param = num;
        }

        DNMTools.RewardItemStruct itemStruct = DNMTools.GetRewardItemStruct(type, param, num);

        if (ItemReward != null)
        {
            NGUITools.SetActive(ItemReward.gameObject, itemStruct.IsItem, false);
            if (itemStruct.IsItem)
            {
                ItemReward.Type = itemStruct.itemIconType;
                ItemReward.UpdateValue(param);
            }
        }

        if (SpriteNormalReward != null)
        {
            NGUITools.SetActive(SpriteNormalReward.gameObject, !itemStruct.IsItem, false);
            SpriteNormalReward.spriteName = itemStruct.normalRewardIconName;
        }

        if (SpriteFragment != null)
        {
            NGUITools.SetActive(SpriteFragment.gameObject, itemStruct.IsFragment, false);
        }

        if (LabelMessage != null)
        {
            // UI text 885 receives the struct's reward description in place of $V1.
            LabelMessage.text = ConstDataUtil.GetUIText(885).Replace("$V1", itemStruct.rewardDescribe);
        }

        // For cards and fragments the card frame replaces the generic background; this only
        // happens when both sprites exist.
        bool isCardOrFragment = type == DivinaMProtocol.ExchangeType.Card || type == DivinaMProtocol.ExchangeType.Fragment;

        if (SpriteCardBackGround != null && SpriteBackGroundReward != null)
        {
            if (isCardOrFragment)
            {
                NGUITools.SetActive(SpriteCardBackGround.gameObject, true, false);
                NGUITools.SetActive(SpriteBackGroundReward.gameObject, false, false);
            }
            else
            {
                NGUITools.SetActive(SpriteCardBackGround.gameObject, false, false);
                NGUITools.SetActive(SpriteBackGroundReward.gameObject, true, false);
            }
        }

        if (SpriteIconRank != null)
        {
            // The rank icon appears only for a positive intensity, so currency-like rewards never
            // show one.
            int starLevel = TransactionItemRenderer.GetIntensity(type, param);

            if (starLevel > 0)
            {
                SpriteIconRank.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(starLevel);
                NGUITools.SetActive(SpriteIconRank.gameObject, true, false);
            }
            else
            {
                NGUITools.SetActive(SpriteIconRank.gameObject, false, false);
            }
        }

    }

    private void PlaySuccessEffect()
    {
        // The effect prefab is loaded locally; if it is missing, no effect plays and the effect
        // node is left unchanged.
        GameObject FxPfb = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("U_MAIN_051_FX_01"), true);
        if (FxPfb != null)
        {
            // The effect node is activated before the effect operation runs on it.
            NGUITools.SetActive(SuccessEffectNode.gameObject, true);

            FXOperation fxOpr = new FXOperation(SuccessEffectNode, FxPfb, (float)0.7);
            fxOpr.Execute(null);
        }
    }

    #endregion
}
