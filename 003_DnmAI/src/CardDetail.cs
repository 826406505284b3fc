/*
 * Abstract detail view for a card of type T. UpdateInfo fills the stats, skill, rank, rarity
 * stars, chemistry button and voice-actor info from Data. It then opens the Loading page and
 * starts two loads at once: the 3D actor through actorLoader and the two voice clips through
 * assetLoader. Each load's end handler calls CheckLoadCompleted, which closes Loading only after
 * both report done. The user can rotate the actor by dragging and cycle the voices with voiceBtn;
 * hiding stops the voice and reset unloads the actor.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Common;

public abstract class CardDetail<T> : UIViewContainer where T : BaseCard
{
	private const int MAX_VOICE_NUM = 2;
    public const float ConstantActorYAngle = 160;
    const int MAX_RARE = 6;
    /// <summary>
    /// Matches the number of entries in actions, which currentAction indexes.
    /// </summary>
    protected const int MAX_ACTIONS = 4;
    #region class var define

    public UIButton btnChemistry;

    //upper buttons
    public GameObject rightObj;
    public UILabel labelAttack;
    public UILabel labelDefence;
    public UILabel labelHealthPoint;
    public UILabel labelHitRate;
    public UILabel labelCriRate;
    public UILabel labelCriDamage;
    public UILabel labelResistCri;
    public UILabel labelDodge;

    // active skill info
    public UISprite spriteActiveSkill;
    public UILabel labelActiveSkillDesc;
    public UILabel labelActiveSkillName;
    public UILabel activeSkillCostLabel;

    //bottom buttons
    public UILabel labelCost;
    public UILabel labelLevel;
    public UILabel labelName;
    public UISprite spriteRank;

    //help info    
    public UIButton btnHelp;
    public GameObject[] objHelpInfo;
    public GameObject helpInfoAutoMount;

    public UILabel labelAttackInfo;
    public UILabel labelDefenceInfo;
    public UILabel labelHealthPointInfo;
    public UILabel labelHitRateInfo;
    public UILabel labelCriRateInfo;
    public UILabel labelCriDamageInfo;
    public UILabel labelResistCriInfo;
    public UILabel labelDodgeInfo;
    public UILabel labelChemistryInfo;
    public UILabel labelAutoMountInfo;


    //rare
    public UISprite[] spriteRare;

    // 3D view
    public Actor3DLoader actorLoader;

    public DNMButton voiceBtn;
    public DNMText cvNameField;
    public GameObject cvGroup;

    protected ActorAnimation[] actions = new ActorAnimation[] {
        ActorAnimation.ATK,
        ActorAnimation.CRI,
        ActorAnimation.SKL0,
        ActorAnimation.SKL1,
    };

    public GameObject portraitObj;
    public UISprite spriteActorAction;
    protected int currentAction = 0;
    #endregion 

    #region class property
    /// <summary>
    /// Wraps refCard. UpdateInfo and the handlers read it, so it must be set before UpdateInfo
    /// runs.
    /// </summary>
    public T Data
    {
        get { return refCard; }
        set { refCard = value; }
    }
    #endregion

    #region function
    private Vector3 pressPoint;

    protected override void Awake()
    {
        base.Awake();

        EventDelegate.Add(voiceBtn.onClick, VoiceBtnClickHandler);
    }

    protected override void OnReset()
    {
        if (actorLoader != null) {
            actorLoader.Unload();
        }
    }

    protected override void OnHide()
    {
        DNMTools.StopVoice();
    }

    //actor rotation
    public void PressHandler( GameObject go, bool isPressed )
    {
        if (isPressed) {
            // Records the touch point in this view's world space as the start point for
            // DragHandler.
            pressPoint = UIHelper.ScreenToWorld(UIHelper.TouchPosition, this.transform);
        }
        else {
        }
    }

    public void DragHandler( GameObject go, Vector2 delta )
    {
        Vector3 point = UIHelper.ScreenToWorld(UIHelper.TouchPosition, this.transform);
        // Rotation is incremental: each drag event turns the actor by the x distance since the
        // last event, and pressPoint then moves to the current point.
        float deltaIndex = point.x - pressPoint.x;
        if (actorLoader.Content != null) {
            Vector3 euler = actorLoader.Content.transform.localEulerAngles;
            // For example, a 10-unit move to the right lowers the y angle by 7 degrees.
            euler.y -= deltaIndex * 0.7f;
            actorLoader.Content.transform.localEulerAngles = euler;
        }

        pressPoint = point;
    }

    public virtual void OnSlideLeft()
    {
    }

    public virtual void OnSlideRight()
    {
    }

    public void UpdateAttributeLabel( UILabel label, int textID, int value, bool zeroHide = false )
    {
        // With zeroHide, a value of 0 blanks the label. Otherwise a non-zero textID formats the
        // value into that UI text, and a textID of 0 prints the bare number.
        if (value == 0 && zeroHide) {
            label.text = string.Empty;
            return;
        }

        if (textID != 0) {
            label.text = ConstDataUtil.GetUIText(textID, value);
        }
        else {
            label.text = value.ToString();
        }
    }

    /// <summary>
    /// Updates the info
    /// </summary>
    public virtual void UpdateInfo()
    {
        //update active skill
        spriteActiveSkill.spriteName = ConstDataUtil.GetClassIconName(Data.Role, Data.MagicField);
        labelActiveSkillDesc.text = ConstDataUtil.GetSkillContent(Data.ActiveSkillID);
        labelActiveSkillName.text = ConstDataUtil.GetSkillName(Data.ActiveSkillID);
        SKILL_DATA dataSkill = ConstDataUtil.GetRowData<SKILL_DATA>(ConstDataTables.SKILL_DATA, ConstDataUtil.FullToHalf(Data.ActiveSkillID));
        // The else branch clears activeSkillCostLabel only when the label is assigned, so a null
        // label is skipped when the skill row is missing.
        if (dataSkill != null && activeSkillCostLabel != null) {
            // The $V1 placeholder in the UI text is replaced with the skill's cost.
            activeSkillCostLabel.text = ConstDataUtil.GetUIText(837).Replace("$V1", dataSkill.n_COST.ToString());
        }
        else if (activeSkillCostLabel != null) {
            activeSkillCostLabel.text = string.Empty;
        }

        //update bottom buttons
        labelCost.text = Data.Cost.ToString();
        labelLevel.text = ConstDataUtil.GetUIText(572, Data.Level, Data.MaxLevel);
        labelName.text = Data.GetCardName();
        spriteRank.spriteName = ConstDataUtil.GetIntensityIconName(Data.Data.n_INTENSITY);

        //update rare
        for (int i = 0; i < MAX_RARE; i++) {
            // Shows MaxRare of the MAX_RARE stars, filled up to Rare. For example, MaxRare 5 and
            // Rare 3 give stars 0–2 filled, stars 3–4 empty and star 5 hidden. spriteRare needs at
            // least MAX_RARE entries.
            if (Data.MaxRare > i) {
                NGUITools.SetActive(spriteRare[i].gameObject, true);
                spriteRare[i].spriteName = Data.Rare >= (i + 1) ? "U_MAIN_012_STAR_01" : "U_MAIN_012_STAR_00";
            }
            else {
                NGUITools.SetActive(spriteRare[i].gameObject, false);
            }
        }

        //update chemistry button
        List<int> myChemistries = ModuleBase<PartyModule>.Instance.GetChemistries(Data.CardID);
        // The chemistry button appears only when PartyModule lists at least one chemistry for this
        // card.
        NGUITools.SetActive(btnChemistry.gameObject, myChemistries.Count <= 0 ? false : true);

        CARD_NAME dataCard = ConstDataUtil.GetRowData<CARD_NAME>(ConstDataTables.CARD_NAME, Data.Data.n_ID);
        // The voice-actor group shows only when the CARD_NAME row exists and has a non-empty s_CV.
        if (dataCard != null && !string.IsNullOrEmpty(dataCard.s_CV)) {
            cvGroup.SetActive(true);
            cvNameField.UpdateText(dataCard.s_CV);
        }
        else {
            cvGroup.SetActive(false);
        }

        // Loading stays open until CheckLoadCompleted sees that both the actor and the voices have
        // finished.
        Singleton<UIManager>.Instance.Open(UIName.Loading, true);

        actorLoader.Load(Data, true, LoadActorEndHandler);
        // If a load from an earlier UpdateInfo is still running, its handlers are removed before
        // it stops, so its events can't reach this view.
        if (assetLoader.IsRunning) {
            assetLoader.OnComplete -= LoadAssetEndHandler;
            assetLoader.OnError -= LoadAssetErrorHandler;

            assetLoader.UnloadAndStop();
        }
        // Two paths are queued, one per voice, matching MAX_VOICE_NUM.
        assetLoader.AddRelativePath(AssetHelper.GetVoicePath(Data.Data.s_VOICE_1));
        assetLoader.AddRelativePath(AssetHelper.GetVoicePath(Data.Data.s_VOICE_2));
        assetLoader.OnComplete += LoadAssetEndHandler;
        assetLoader.OnError += LoadAssetErrorHandler;
        assetLoader.Start(MAX_VOICE_NUM);
    }

    private void LoadAssetErrorHandler( string path, string error )
    {
        // A failed voice load stops the loader and then takes the same path as a completed one, so
        // the completion check still runs.
        assetLoader.Stop();

        LoadAssetEndHandler();
    }

    private void LoadAssetEndHandler()
    {
        // The handlers are detached here, so assetLoader reaches this view again only after
        // UpdateInfo hooks them up anew.
        assetLoader.OnComplete -= LoadAssetEndHandler;
        assetLoader.OnError -= LoadAssetErrorHandler;

        CheckLoadCompleted();
    }

    /// <summary>
    /// Chemistry Click Handler
    /// </summary>
    protected void ChemistryHandler( GameObject go )
    {
        OnChemistry();
    }

    /// <summary>
    /// Chemistry Click Handler
    /// </summary>
    protected void OnChemistry()
    {
        Singleton<UIManager>.Instance.Popup(UIName.Chemistry, refCard);
    }

    protected void LoadActorEndHandler( Actor3DLoader target )
    {
        // Once loaded, the actor starts in RDY and faces ConstantActorYAngle (160 degrees), which
        // discards any earlier drag rotation.
        actorLoader.CurrentAnimate = ActorAnimation.RDY;

        if (actorLoader.Content != null) {
            Vector3 euler = actorLoader.Content.transform.localEulerAngles;
            euler.y = ConstantActorYAngle;
            actorLoader.Content.transform.localEulerAngles = euler;
        }

        CheckLoadCompleted();
    }

    /// <summary>
    /// 帮助按钮
    /// </summary>
    /// <param name="go"></param>
    protected void HelpHandler( GameObject go )
    {
        //switch help info
        for (int i = 0; i < objHelpInfo.Length; i++) {
            // Each help object flips its own current state.
            bool bAct = objHelpInfo[i].activeSelf;
            objHelpInfo[i].SetActive(!bAct);
        }

        if (helpInfoAutoMount != null) {
            // For a teammate the auto-mount help is always forced hidden; otherwise it toggles
            // along with the other help objects.
            if (!bIsTeammate) {
                //updte automountinfo
                bool active = NGUITools.GetActive(helpInfoAutoMount);
                NGUITools.SetActive(helpInfoAutoMount, !active);
            }
            else {
                helpInfoAutoMount.SetActive(false);
            }
        }
    }

    //隐藏帮助信息
    protected void HideHelpInfo()
    {
        foreach (GameObject temp in objHelpInfo) {
            NGUITools.SetActive(temp.gameObject, false);
        }
        helpInfoAutoMount.SetActive(false);
    }
    #endregion

    protected bool bIsTeammate;

    protected T refCard;

    private MultiLoader assetLoader = new MultiLoader();

    /// <summary>
    /// Index of the last voice played. It starts at 0, so the first click moves to 1 and plays
    /// s_VOICE_2.
    /// </summary>
    private int voiceIdx;
    private void VoiceBtnClickHandler()
    {
        // The current voice is stopped first, so the new clip doesn't play over the old one.
        DNMTools.StopVoice();
        voiceIdx++;
        // Wraps past MAX_VOICE_NUM - 1, so clicks alternate 1, 0, 1: voice 2, voice 1, voice 2.
        if( voiceIdx > MAX_VOICE_NUM - 1 ){
            voiceIdx = 0;
        }

        switch( voiceIdx ){
        case 0:
            DNMTools.PlayVoice( Data.Data.s_VOICE_1 );
            break;
        case 1:
            DNMTools.PlayVoice( Data.Data.s_VOICE_2 );
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// 在角色与语音加载结束时调用
    /// </summary>
    private void CheckLoadCompleted()
    {
        // Called from both the actor handler and the voice handler. The first to finish returns
        // here, and the later one closes Loading.
        if (!actorLoader.IsDone || !assetLoader.IsDone) {
            return;
        }

        Singleton<UIManager>.Instance.Close(UIName.Loading);
    }
}
