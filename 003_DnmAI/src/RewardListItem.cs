/*
 * Base row for reward lists. It shows one reward as either an item icon or a plain sprite with an
 * optional fragment mark, and shows a claim mark whose look and clickability follow the
 * achievement status. It also shows the reward description as a tooltip on press. A click on the
 * claim mark forwards parentData upward as a RetrieveReward message, which the grade and daily
 * reward controllers handle.
 */
using UnityEngine;
using DivinaMProtocol.Common;
using DivinaMProtocol;

public class RewardListItem : UIComponent
{
    public UISprite spriteNormalReward;
    public DNMIcon itemReward;
    public UISprite spriteItemRewardBackGround;
    public UISprite spriteFragment;
    public UISprite spriteRetrieveMark;

    public UILabel labelReward;

    public object parentData;

    protected string msgReward;
    private int defaultRewardWidth;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(spriteRetrieveMark.gameObject).onClick += OnRetrieveReward;
        // The prefab's sprite width is kept so every reward sprite is scaled back to that same
        // width.
        defaultRewardWidth = spriteNormalReward.width;
    }
    protected override void Initialize() {
        Invalidate();
    }

    protected override void Redraw() {
    }

    protected override void Destroy() {
    }

    public void SetRetrieveItem(AchievementUtility.AchievementStatus Status)
    {
        // Without a BoxCollider on the mark, the mark is left exactly as it was.
        var collider = spriteRetrieveMark.GetComponent<BoxCollider>();
        if (collider == null)
        {
            return;
        }
        // Ready shows a clickable mark, Got shows a different sprite with clicks disabled, and
        // every other status hides the mark.
        if (Status == AchievementUtility.AchievementStatus.Ready || Status == AchievementUtility.AchievementStatus.Got)
        {
            NGUITools.SetActive(spriteRetrieveMark.gameObject, true);
            if (Status == AchievementUtility.AchievementStatus.Got)
            {
                spriteRetrieveMark.spriteName = "U_SHARE_102";
                collider.enabled = false;
            }
            else
            {
                spriteRetrieveMark.spriteName = "U_SHARE_025_FUN_04";
                collider.enabled = true;
            }
        }
        else
        {
            NGUITools.SetActive(spriteRetrieveMark.gameObject, false);
            collider.enabled = false;
        }
    }


    public void SetRewardItem(ExchangeType type, int param, int num)
    {
        DNMTools.RewardItemStruct rewardItemStruct = DNMTools.GetRewardItemStruct(type, param, num);
        NGUITools.SetActive(itemReward.gameObject, rewardItemStruct.IsItem);
        if (rewardItemStruct.IsItem)
        {
            itemReward.Type = rewardItemStruct.itemIconType;
            itemReward.UpdateValue(param);
        }
        NGUITools.SetActive(spriteNormalReward.gameObject, !rewardItemStruct.IsItem);
        NGUITools.SetActive(spriteFragment.gameObject, rewardItemStruct.IsFragment);
        // An empty icon name, or a name that isValid rejects, leaves the sprite disabled.
        if (!string.IsNullOrEmpty(rewardItemStruct.normalRewardIconName))
        {
            spriteNormalReward.spriteName = rewardItemStruct.normalRewardIconName;
            spriteNormalReward.enabled = spriteNormalReward.isValid;
        }
        else
        {
            spriteNormalReward.enabled = false;
        }
        DNMTools.ScaleWithWidth(spriteNormalReward, defaultRewardWidth);
        msgReward = rewardItemStruct.rewardDescribe;
    }

    private void OnRetrieveReward(GameObject Obj) {
        // A row without data sends nothing. With DontRequireReceiver, the absence of a receiver up
        // the hierarchy raises no error.
        if (parentData == null)
        {
            return;
        }
        SendMessageUpwards("RetrieveReward", parentData, SendMessageOptions.DontRequireReceiver);
    }

    void OnPress(bool isPressed) {
        if (string.IsNullOrEmpty(msgReward))
        {
            return;
        }
        // The tooltip opens on press down only; release does nothing here.
        if (isPressed)
        {
            string tooltipMessage = msgReward;
            TooltipBase<string>.Show(cachedGameObject, tooltipMessage);
        }
    }

}
