/*
 * Extends the comic block with an AP bubble and a story replay mark, both instantiated as children
 * from Resources prefabs in Awake. UpdateAP and UpdateTimes pass stage data to the bubble, and the
 * cost is kept on the block. A Locked-to-Unlock change gets a fade-in sequence that ends by
 * playing all child effects together; every other change has no transition. Story review tints the
 * block grey and shows the replay mark, while closing it restores the color and hides the mark. A
 * click sends the object's name, parsed as an integer, up the hierarchy.
 */
using System;
using UnityEngine;

/// <summary>
/// 漫畫格
/// </summary>
public class DNMComicBlock : ComicBlock
{
    /// <summary>
    /// AP Mark預置物路徑
    /// </summary>
    private const string AP_MARK_PATH = "Comic/APMark";
    /// <summary>
    /// StoryReview Mark預置物路徑
    /// </summary>
    private const string STORYREVIEW_MARK_PATH = "Comic/StoryReviewMark";

    #region inspector
    /// <summary>
    /// AP氣泡位置
    /// </summary>
    public Vector2 MarkPosition;
    #endregion

    /// <summary>
    /// AP氣泡
    /// </summary>
    private APMark mark;

    /// <summary>
    /// StoryReview
    /// </summary>
    private StoryReview storyReview;

    /// <summary>
    /// 改變顏色
    /// </summary>
    private ColorController colorController;

    /// <summary>
    /// 消耗體力
    /// </summary>
    private int cost;

    /// <summary>
    /// 消耗體力
    /// </summary>
    public int Cost { get { return cost; } }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Awake()
    {
        // base.Awake collects effectList before the bubble and mark are added, so UIEffects inside
        // those prefabs are not part of it.
        base.Awake();

        // 生成AP泡泡
        GameObject markRes = Resources.Load(AP_MARK_PATH) as GameObject;
        if (markRes != null)
        {
            GameObject go = NGUITools.AddChild(gameObject, markRes);
            mark = go.GetComponent<APMark>();
            // MarkPosition is set per block in the inspector and is drawn in the editor by
            // OnDrawGizmos.
            mark.transform.localPosition = new Vector3(MarkPosition.x, MarkPosition.y);
        }

        // 生成StoryReview
        GameObject storyReviewRes = Resources.Load(STORYREVIEW_MARK_PATH) as GameObject;
        if (storyReviewRes != null)
        {
            GameObject clone = NGUITools.AddChild(gameObject, storyReviewRes);
            storyReview = clone.GetComponent<StoryReview>();
            // The replay mark is aligned with the block's content and stays hidden until
            // ShowStoryReview calls SetData.
            storyReview.transform.localPosition = Content.transform.localPosition;
            storyReview.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 設定AP資訊
    /// </summary>
    /// <param name="cost"></param>
    public void UpdateAP(int cost, bool isElite)
    {
        // The cost is stored even when no bubble exists, so Cost still reflects the stage.
        this.cost = cost;
        if (mark == null)
        {
            return;
        }
        mark.UpdateAP(cost, isElite);
    }

    /// <summary>
    /// 更新次數資訊
    /// <param name="times"></param>
    /// <param name="totalTimes"></param>
    /// </summary>
    public void UpdateTimes(int times, int totalTimes, int vipTimes)
    {
        if (mark == null)
        {
            return;
        }
        mark.UpdateTimes(times, totalTimes, vipTimes);
    }

    /// <summary>
    /// 重製狀態
    /// </summary>
    public override void ResetContent()
    {
        UIWidget widget = Content.GetComponent<UIWidget>();
        if (widget != null)
        {
            // A faded content widget is returned to full opacity before the base reset locks the
            // block.
            widget.alpha = 1;
        }
        base.ResetContent();
    }

    /// <summary>
    /// 建立狀態轉換行為
    /// </summary>
    /// <param name="toState">目標狀態</param>
    /// <param name="fromState">出發狀態</param>
    /// <returns>此狀態轉換行為</returns>
    protected override IOperation CreateTransition(ComicBlockState toState, ComicBlockState fromState)
    {
        // Only Locked to Unlock is animated. A null result makes ComicBlock apply the new state
        // directly when Execute runs.
        if (fromState == ComicBlockState.Locked && toState == ComicBlockState.Unlock)
        {
            SequenceOperation seq = new SequenceOperation();
            // ChangeState has just applied the locked look, so the content starts hidden. The
            // steps then show it, fade it from 0 to 1 over 0.2 seconds after a 0.2 second delay,
            // reactivate the effect objects, and play every effect at once.
            seq.Add(new CallbackWithParamOperation<bool>(Content.SetActive, true));
            seq.Add(new AlphaOperation(Content, 0.2f) { FromValue = 0, ToValue = 1, Delay = 0.2f, Method = UITweener.Method.EaseIn });
            seq.Add(new CallbackWithParamOperation<bool>(EnableEffect, true));
            if (effectList != null)
            {
                ParallelOperation parallel = new ParallelOperation();
                foreach (UIEffect effect in effectList)
                {
                    parallel.Add(effect);
                }
                seq.Add(parallel);
            }
            return seq;
        }

        return null;
    }

    private void OnClick()
    {
        // The object name must parse as an integer; Convert.ToInt32 throws FormatException
        // otherwise.
        SendMessageUpwards("OnBlockClick", Convert.ToInt32(gameObject.name));
    }

    /// <summary>
    /// 檢視時觀察用漫畫心框
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.blue * 0.7f;
        Gizmos.DrawSphere(MarkPosition, 15f);
    }

    #region StoryReview相關內容
    /// <summary>
    /// 顯示StoryReview
    /// </summary>
    public void ShowStoryReview(int nStageID)
    {
        if (storyReview == null || nStageID <= 0)
            return;

        if (colorController == null)
        {
            // The ColorController is added on first use and reused afterwards.
            colorController = gameObject.AddComponent<ColorController>();
        }

        if (colorController != null)
        {
            // The block is tinted dark grey, 0.3 on each color channel with full alpha, while the
            // replay mark shows.
            colorController.ChangeColor(new Color(0.3f, 0.3f, 0.3f, 1.0f));
        }

        // SetData also activates the mark; its drama list is built only on the first call.
        storyReview.SetData(nStageID);
    }

    public void CloseStoryReview()
    {
        if (storyReview == null)
            return;

        if (colorController == null)
        {
            colorController = gameObject.AddComponent<ColorController>();
        }

        if (colorController != null)
        {
            colorController.ResetColor();
        }

        // Only the mark object is hidden; its drama list and button hook remain for the next
        // ShowStoryReview.
        storyReview.gameObject.SetActive(false);
    }

    #endregion
}
