/*
 * Popup shown when an assist battle is found: it labels the boss name and level, plays a cut-in
 * effect, and reveals the info panel when that effect ends. OnShow reads the AssistBattle from its
 * argument, looks up the boss through AssistModule and MOB_DATA, restarts the label fades and
 * stacks the cut-in and info panels above the main panel. It then spawns the effect under the
 * cut-in panel. The buttons hand off to AssistModule or to other pages.
 */
using UnityEngine;

public class AssistBattleFoundUIController : UIViewContainer
{

    public UILabel labelLevel;
    public UILabel labelName;
    public DNMButton btnChallenge;
    public DNMButton btnLater;
    public DNMButton btnCallHelp;

    public Actor3DLoader actorLoader;

    /// <summary>
    /// Battle passed to OnShow, which OnChallenge hands to AssistModule. It is null when the
    /// argument was not an AssistBattle.
    /// </summary>
    private DivinaMProtocol.Common.AssistBattle currentBattle;

    public UIPanel uiPanel;

    public UIPanel cutInPanel;

    public UIPanel infoPanel;

    public GameObject background;

    /// <summary>
    /// Effect instance from the previous OnShow, destroyed before a new one is spawned.
    /// </summary>
    private GameObject fxObject;

    private string AssistBattleFoundFXName = "U_MAIN_039_FX_01";

    public override string Title
    {
        get { return ConstDataUtil.GetUIText(548); }
    }

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(btnChallenge.gameObject).onClick += OnChallenge;
        UIEventListener.Get(btnLater.gameObject).onClick += OnLater;
        UIEventListener.Get(btnCallHelp.gameObject).onClick += OnCallHelp;
        UIEventListener.Get(background).onClick += OnCloseClick;
    }

    protected override void OnShow(object info)
    {
        currentBattle = info as DivinaMProtocol.Common.AssistBattle;
        // Labels are written only when the battle, its activity and the boss's MOB_DATA row all
        // exist; otherwise they keep their earlier text.
        if (currentBattle != null)
        {
            DivinaMProtocol.Common.AssistActivityData data = ModuleBase<AssistModule>.Instance.FindAssistActivity(currentBattle.m_ID);
            if (data != null)
            {
                MOB_DATA mobData = ConstDataUtil.GetRowData<MOB_DATA>(ConstDataTables.MOB_DATA, ConstDataUtil.FullToHalf(data.m_iBossID));
                if (mobData != null)
                {
                    labelName.text = ConstDataUtil.GetMobName(data.m_iBossID);
                    labelLevel.text = ConstDataUtil.GetUIText(581, currentBattle.m_Level);
                }
            }
        }

        // The fade tweens restart from the beginning on each show.
        TweenAlpha tween = labelName.GetComponent<TweenAlpha>();

        if (tween != null)
        {
            tween.ResetToBeginning();
            tween.enabled = true;
        }

        TweenAlpha tween_2 = labelLevel.GetComponent<TweenAlpha>();
        if (tween_2 != null)
        {
            tween_2.ResetToBeginning();
            tween_2.enabled = true;
        }

        // The cut-in draws one level above the main panel and the info panel one level above that.
        cutInPanel.depth = uiPanel.depth + 1;

        infoPanel.depth = uiPanel.depth + 2;

        if (fxObject != null)
        {
            NGUITools.DestroyImmediate(fxObject);
        }

        GameObject assistBattleFoundFxPrefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(AssistBattleFoundFXName));

        // Without the effect prefab, or if adding it fails, the view closes at once, because only
        // the effect's finish callback reveals the info panel.
        if (assistBattleFoundFxPrefab == null)
        {
            Singleton<UIManager>.Instance.Close(UIName.AssistBattle_Found,false);
            return;
        }

        fxObject = NGUITools.AddChild(cutInPanel.gameObject, assistBattleFoundFxPrefab);

        if (fxObject == null)
        {
            Singleton<UIManager>.Instance.Close(UIName.AssistBattle_Found,false);
            return;
        }

        FXPlayEndDetector fxPlayEndDetector = fxObject.GetComponent<FXPlayEndDetector>();
        if (fxPlayEndDetector == null)
        {
            fxPlayEndDetector = fxObject.AddComponent<FXPlayEndDetector>();
        }

        // The effect object is kept after playing, so the instance stays until the next OnShow
        // destroys it.
        fxPlayEndDetector.IsDestroyAfterPlayEnd = false;

        // Removing the handler before adding it keeps a reused detector from calling OnCutInFinish
        // twice.
        fxPlayEndDetector.onFinishCallback -= OnCutInFinish;
        fxPlayEndDetector.onFinishCallback += OnCutInFinish;

        fxObject.SetActive(true);

        fxPlayEndDetector.Execute();
    }


    protected override void OnHide()
    {
        // Tells AssistModule to close its found effect on every hide.
        ModuleBase<AssistModule>.Instance.CloseAssistBattleFoundFx();
    }

    protected override void OnHideLater() { }
    protected override void OnReset() { }
    protected override void OnShowLater() { }

    private void OnChallenge(GameObject go)
    {
        
        ModuleBase<AssistModule>.Instance.AssistBattleOnChallenge(currentBattle);
    }

    private void OnLater(GameObject go)
    {
        // Later leaves this popup and opens the assist battle main page as a new page.
        Singleton<UIManager>.Instance.OpenNewPage(UIName.AssistBattle_Main, null);
    }

    private void OnCallHelp(GameObject go)
    {
        // Calling for help needs at least one friend; with none, a message is shown instead.
        if(ModuleBase<SocialModule>.Instance.FriendList.Count <= 0)
        {
            DNMTools.ShowMessage(ConstDataUtil.GetUIText(718));
        }
        else
        { 
        Singleton<UIManager>.Instance.OpenNextPage(UIName.AssistBattle_Help, null);
        }

    }

    private void OnCloseClick(GameObject btn)
    {
        if (infoPanel != null)
        {
            infoPanel.gameObject.SetActive(false);
        }
        Singleton<UIManager>.Instance.Close(UIName.AssistBattle_Found, false);
    }

    private void OnCutInFinish(IOperation op)
    {
        if (infoPanel == null)
        {
            return;
        }

        infoPanel.gameObject.SetActive(true);
    }
}
