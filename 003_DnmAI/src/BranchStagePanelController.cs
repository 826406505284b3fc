/*
 * Branch stage screen that holds a stage list, a 3D actor portrait and a story-review button.
 * Awake wires the button and list clicks. Show stores the incoming data and disables the button,
 * and OnShow fills the list from BranchModule only when branchID is non-zero. UpdateInfo and the
 * animation helpers drive Actor3DLoader, but only while the portrait point is active.
 */
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using UnityEngine;
using Galnevia.Common;

public class BranchStagePanelController : UIViewContainer
{
    public GameObject actorPortraitPoint;
    public Actor3DLoader actorLoader;
    public GameObject root3D;
    public GameObject root2D;
    public UIButton storyReviewButton;
    public UIItemList branchStageListView;
    public UILabel infoBrief;

    private GameObject scene3D = null;
    private object branchData;
    private bool storyReview = false;
    private int branchID;

    void OnStoryReviewButtonClick()
    {
    }

    public override string Title
    {
        get {
            return ConstDataUtil.GetCardName(1);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        EventDelegate.Add(storyReviewButton.onClick, OnStoryReviewButtonClick);

        branchStageListView.ItemClickEvent += OnClickStageList;
    }

    public override void Show( object data, Action<UIView> callback, bool useTransition )
    {
        base.Show(data, callback, useTransition);
        branchData = data;

        // The button is disabled again on every show, after the base view has run its show.
        storyReviewButton.isEnabled = false;
    }

    protected override void OnShow( object info )
    {
        // A branchID of 0 skips the lookup and leaves the list's previous data in place.
        if (branchID != 0) {
            List<BranchStageItem> branchStageItems = GetBranchStageItemData(branchID);
            branchStageListView.DataProvider = branchStageItems;
        }
    }

    private void UpdateInfo( CardItem cardData, bool updateActor = false  )
    {
        // Does nothing when the portrait point is inactive or the card is null.
        if (NGUITools.GetActive(actorPortraitPoint.gameObject) && cardData != null)
        {
            // With updateActor set, the loaded actor is kept and only switched to its attack
            // animation; otherwise the card's actor is loaded.
            if (updateActor) {
                // For cards whose n_TEXTURES is -1, the actor's Grade is set to the card's Rare
                // before it animates.
                if (cardData.Data.n_TEXTURES == -1) {
                    actorLoader.Content.Grade = cardData.Rare;
                }
                playATKAnimation(actorLoader);
            }
            else {
                actorLoader.Load(cardData, true);
            }
        }
    }

    // 重新讓角色回到Idle動作
    private void RestartAnimation()
    {
        if (NGUITools.GetActive(actorPortraitPoint.gameObject) && actorLoader != null) {
            // Returns the actor to its idle RDY animation.
            actorLoader.CurrentAnimate = ActorAnimation.RDY;
        }
    }

    // play攻擊動作
    private void playATKAnimation( Actor3DLoader loader )
    {
        loader.CurrentAnimate = ActorAnimation.ATK;
    }

    private void OnClickStageList( object obj )
    {
        BranchStageItem branchStageItem = obj as BranchStageItem;
        if (branchStageItem != null) {
            // ここでストーリー復刻用アイテムの表示を行わない
        }
    }

    private List<BranchStageItem> GetBranchStageItemData(int stageID)
    {
        List<BranchStageItem> listData = new List<BranchStageItem>();
        BranchItem branchItem = ModuleBase<BranchModule>.Instance.GetBranchDataById(stageID);
        if (branchItem != null) {
        }
        return listData;
    }
}
