/*
 * Draws one stage row of a branch stage list: lock state, stage name, AP cost and a story-review
 * overlay. Awake loads the StoryReviewMark prefab as a child, aligned with infoGroup and hidden.
 * Redraw reads the BranchStageItem and its STAGE row, then ShowStoryReview either darkens the row
 * and fills the overlay or restores the colour and hides it. A click selects this row in the
 * owning list and then dispatches the item click.
 */
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

public class BranchStageItemRenderer : AbstractSelectorItemRenderer
{
    public GameObject infoGroup;
    public UISprite lockIcon;
    public UILabel title;
    public UILabel info;
    public UILabel apNumber;

    // ストーリー復刻用アイテム
    private StoryReview storyReview;
    // 色情報のコントローラ
    private ColorController colorController;

    /// <summary>
    /// Used only in the click log message.
    /// </summary>
    private int StageID;

    protected override void Awake()
    {
        base.Awake();

        //details button
        UIEventListener.Get(gameObject).onClick += OnInfoClick;

        // ストーリー復刻マークを読み込む
        GameObject objStoryReview = Resources.Load("Comic/StoryReviewMark") as GameObject;
        // If the prefab can't be loaded, storyReview stays null and ShowStoryReview returns at
        // once, so no overlay is ever shown.
        if (objStoryReview != null) {
            // ストーリー復刻マークを自分の子供として配置する
            GameObject obj = NGUITools.AddChild(gameObject, objStoryReview);
            if (obj != null) {
                storyReview = obj.GetComponent<StoryReview>();
                // When infoGroup is unassigned, the mark is kept but is neither moved nor hidden
                // here.
                if (infoGroup != null && storyReview != null) {
                    // infoGroupの位置と合わせておく
                    storyReview.transform.localPosition = infoGroup.transform.localPosition;
                    // 初期は非表示にしておく
                    storyReview.gameObject.SetActive(false);
                }
            }
        }
        // data is read during Awake, so StageID is only set if data was assigned before this
        // component woke; otherwise it stays 0.
        BranchStageItem viewdata = data as BranchStageItem;
        if (viewdata != null) {
            // 速度向上のため、IDを覚えておく
            StageID = viewdata.StageID;
        }
    }

    #region override and event call
    protected override void Redraw()
    {
        BranchStageItem ui_data = data as BranchStageItem;
        if (ui_data == null) {
            return;
        }
        STAGE dataStage = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, ui_data.StageID);

        // An opened stage shows the info group and hides the lock; a closed stage shows the lock
        // instead.
        if (infoGroup != null && lockIcon != null) {
            NGUITools.SetActive(infoGroup.gameObject, ui_data.Opened);
            NGUITools.SetActive(lockIcon.gameObject, !ui_data.Opened);
        }
        if (title != null) {
            title.text = ConstDataUtil.GetStageName(ui_data.StageID);
            NGUITools.SetActive(title.gameObject, true);
        }
        if (info != null) {
            // The title and info labels both receive the stage name.
            info.text = ConstDataUtil.GetStageName(ui_data.StageID);
            NGUITools.SetActive(info.gameObject, true);
        }
        // When no STAGE row exists for the ID, the AP label keeps its previous text.
        if (apNumber != null && dataStage != null) {
            apNumber.text = dataStage.n_COST.ToString();
            NGUITools.SetActive(apNumber.gameObject, true);
        }
        // ストーリー復刻用アイテム表示
        ShowStoryReview(ui_data.StageID, ui_data.ReplayMode);
    }

    // クリック時の処理
    public void OnInfoClick(GameObject go)
    {
        if (this.listView != null) {
            // The selection is set before the dispatch, so click handlers can read the selected
            // index.
            this.listView.SelectedIndex = this.DataIndex;
            this.listView.DispatchItemClick(data);
        }
        Debug.Log("OnStageItemClick : " + StageID.ToString());
    }
    #endregion

    #region ストーリー復刻アイテム表示
    /// <summary>
    /// ストーリー復刻アイテム表示
    /// </summary>
    /// <param name="nStageID"></param>
    /// <param name="show"></param>
    public void ShowStoryReview(int nStageID, bool show)
    {
        if (storyReview == null) return;
        // IDs of 0 or below are skipped, which leaves the row's colour and overlay as they were.
        if (nStageID <= 0) return;
        // カラーコントローラーを設定
        if (colorController == null) {
            // The ColorController is added on first use and reused on later redraws.
            colorController = this.gameObject.AddComponent<ColorController>() as ColorController;
        }
        if (colorController != null) {
            if (show) {
                // 暗くする
                colorController.ChangeColor(new Color(0.3f, 0.3f, 0.3f, 1));
                // ストーリー復刻を表示
                storyReview.SetData(nStageID);
            }
            else {
                // Undoes the darkening applied in the show branch.
                colorController.ResetColor();
                storyReview.gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
