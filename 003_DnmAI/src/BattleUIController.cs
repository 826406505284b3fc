/*
 * Drives the in-battle NGUI overlay. Awake wires the fixed buttons and volume sliders, and Start
 * chooses which counters and countdown to show for the current battle type. Each frame, Update
 * advances the per-actor portrait cards, the PvP special-point trackers and the time-limit label.
 * Card clicks, presses and drags are translated into skill, selection and camera calls on the AI
 * module. Pause and fast-forward both write the global Time.timeScale and share the m_bPauseBattle
 * and m_bFastForward flags, so whichever one resumes play restores the other's speed. The selected
 * actor (selectedActorID) decides which card is highlighted, which actor items are used on and
 * which cooldowns are refreshed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DivinaMProtocol;
using Galnevia.Common;

public class BattleUIController : Singleton<BattleUIController>
{
    /// <summary>
    /// When true, dropping a drag onto a skill icon also runs the same selection path as clicking
    /// that actor.
    /// </summary>
    public static bool ms_bDragSelect = false;

    #region Variable
    /// <summary>
    /// Grade pushed to MainChar by SetActorGrade; PowerUp and PowerDown keep it within 0 to 3,
    /// starting at 1.
    /// </summary>
    private int currentGrade = 1;
    public GameObject uiGroup;
	
    public UILabel GoldLabel;
    public UILabel BoxLabel;
    public UILabel PetLabel;
    public UILabel EventTimeLabel;
    public TweenSlider SpPointTweenSlider;

    public GameObject darkBackground;
    
    public GameObject pauseButton;
    public GameObject fastForwardButton;
    public GameObject fullAttackButton;
    public GameObject autoAttackButton;
    public UISprite m_fastForwardSprite;
    public UILabel m_fastForwardLabel;
    public GameObject m_BottomRight;

    /// <summary>
    /// Item buttons keyed by slot id; only key 4 (item slot 0) is registered in Awake, so lookups
    /// of 5 and 6 return null.
    /// </summary>
    [HideInInspector]
    protected Dictionary<int, UISpriteBtn> m_dicSpriteBtn;

    public GameObject itemButton1;

    public DNMIcon itemIcon1;

    public UILabel itemAmountLabel1;

    public GameObject m_BottomLeft;
    public BoxCollider m_BottomUICollider;
    public GameObject bossLifeBarObject;
    public UISprite bossLifeBarSprite;
    public GameObject bossEscapingIndicator;

    public UITweener startBattleTweener;
    public UITweener BossStartTweener;
    public UITweener winTweener;
    public UITweener loseTweener;
    public TweenY skillTween;
    public TweenY itemTween;
    public TweenY portraitTween;
    public TweenFill itemFillTweener1;
    public TweenFill itemFillTweener2;
    public TweenFill itemFillTweener3;

    public TweenFill m_SlotFillTween1;
    public TweenFill m_SlotFillTween2;
    public TweenFill m_SpSkillTween;

    public TweenColor EventTimeTwColor;
    public TweenRotation m_TwRotationFullAuto;

    /// <summary>
    /// Filled lazily by CachedTransform on first read.
    /// </summary>
    private Transform cachedTransform;		
    /// <summary>
    /// Actor whose card is focused and on whom items are used; 0 means none selected, since
    /// ActorSelected ignores ids of 0 or below.
    /// </summary>
    private long selectedActorID = 0;
    #endregion

    #region Internal Editor
    public TweenEffect addGoldEffect;
    public TweenEffect addItemEffect;
    public TweenEffect addCardEffect;
    public GameObject survivalInfoGroup;
    public UILabel survivalStageLabel;
    public UILabel survivalPointsLabel;
    public TweenEffect addSurvivalStageEffect;
    public TweenEffect addSurvivalPointsEffect;	

    public UILabel countDownTimeLabel;
    public TweenAlpha timeEndWarningTween;
    /// <summary>
    /// Countdown state: Update only computes remaining time while showCountDown is true and
    /// battleLimitTime is positive; currentRemainTime holds the last second written to the label so
    /// that repeats are skipped.
    /// </summary>
    private bool showCountDown = false;
    /// <summary>
    /// At or below this many remaining seconds SetCountDownTime turns the flashing warning on.
    /// </summary>
    private int warningStartTime = 15;
    private int battleLimitTime = 0;
    private int currentRemainTime = 0;

    private BattleType curBattleType = BattleType.Normal;
    #endregion

    #region Pause Group
    public GameObject pauseGroup;
    public GameObject continueBattleButton;
	public GameObject returnButton;
    public UISlider sliderBGM;
    public UISlider sliderSound;
    public UISlider sliderBattleMessage;
    public UISlider sliderVoice;

    /// <summary>
    /// Audio channels 0, 1 and 2 looked up in Awake; any can be null, in which case its slider
    /// shows 0 and changes are ignored.
    /// </summary>
    private AudioChannelBase bgm;
    private AudioChannelBase soundFx;
    private AudioChannelBase voice;
    #endregion

    #region Private Editor

    /// <summary>
    /// Resulting scale is normalTimeScale + configured factor * fastTimeScaleBase, computed in
    /// OnRefreshFastForward.
    /// </summary>
    private float normalTimeScale = 1.0f;
    private float fastTimeScale = 1.0f; // 真正做加速的值
    private float fastTimeScaleBase = 0.4f; // 每一段的單位加速
    /// <summary>
    /// Current speed step: 0 is normal speed, 1 to 6 read Accelerate_1..Accelerate_6, capped by the
    /// VIP limit.
    /// </summary>
    private int fastMultiple = 0;

    [HideInInspector]
    public bool m_bFullAuto = false;
    /// <summary>
    /// Gate for the drag handlers: OnPressActorIcon sets it true and clears it only when the
    /// pressed actor has enough special points, so drags from an actor that cannot pay are ignored.
    /// </summary>
    [HideInInspector]
    public bool m_InvalidOP = true;
    /// <summary>
    /// While true, selecting an actor with isSelect set only moves the focus highlight and skips
    /// the skill and item refresh.
    /// </summary>
    [HideInInspector]
    public bool m_bLockGroupUI = false;

    /// <summary>
    /// Set once the last card in the list has been revealed by the first card fade-out;
    /// ResetActorUI clears it.
    /// </summary>
    protected bool m_bShowBackCard = false;
    public GameObject m_GroupActorUI;
    public GameObject m_Prefab_ActorUIObj;
    public TweenY m_TweenY_GroupActor;
    /// <summary>
    /// Cards in display order: index i sits at m_ListUIPosX[i], and TwAlphaActorUI rotates a faded
    /// card to the end.
    /// </summary>
    [HideInInspector]
    protected List<ActorUIObj> m_ListActorUI;
    /// <summary>
    /// Four fixed card x positions (123, 338, 553, 768) filled in Awake; cards beyond the fourth
    /// slot are never slid into place.
    /// </summary>
    [HideInInspector]
    protected List<float> m_ListUIPosX;
    /// <summary>
    /// Special-point trackers for PvP opponents, keyed by their negative creature ids, ticked every
    /// frame by UpdatePvPValue.
    /// </summary>
    [HideInInspector]
    protected Dictionary<long, SpSkillValue> m_DicPvP;

    /// <summary>
    /// Callbacks waiting on the 5-second timer started by ShowBattleStart; OnShowTimeCallback
    /// empties it when it fires.
    /// </summary>
    private Action<IOperation> m_OnShowTimeEnd;
    #endregion

    #region Delegate
    /// <summary>
    /// Raised with the actor id after a special skill is dropped onto its skill icon in
    /// OnDropSkillIcon.
    /// </summary>
    [HideInInspector]
    public event Action<long> m_SpSkillListener;
    #endregion

    #region Property
    public static bool ms_bShowSkillUI;

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }
    public long FocusActorID
    {
        get
        {
            return selectedActorID;
        }
    }

    /// <summary>
    /// Write-only: negative values clamp to 0 fill, while values above 1 are passed to the sprite
    /// unchanged.
    /// </summary>
    public float bossLife
    {
        set
        {
            if (value >= 0)
            {
                bossLifeBarSprite.fillAmount = value;
            }
            else
            {
                bossLifeBarSprite.fillAmount = 0f;
            }
        }
    }

    public GameObject MainChar
    {
        get;
        set;
    }

    public bool FastForward
    {
        get { return m_bFastForward; }
    }
    private bool m_bFastForward = false;

    public float FastTimeScale
    {
        get { return fastTimeScale; }
    }
    public int FastMultiple
    {
        get { return fastMultiple; }
        set { fastMultiple = value; }
    }

    public bool PauseBattle
    {
        get { return m_bPauseBattle; }
    }
    private bool m_bPauseBattle = false;

    /// <summary>
    /// Null-safe wrapper: reads as false and ignores writes when no collider is assigned.
    /// </summary>
    public bool BottomUICollider
    {
        get
        {
            if (m_BottomUICollider == null)
                return false;
            return m_BottomUICollider.enabled;
        }
        set
        {
            if (m_BottomUICollider == null)
                return;
            m_BottomUICollider.enabled = value;
        }
    }

    /// <summary>
    /// 點選下方按鈕
    /// </summary>
    public string ClickSoundName
    {
        get
        {
            return "SHARE_SOUND_01";
        }
    }

    /// <summary>
    /// 點選Item ICON
    /// </summary>
    public string UseItemSoundName
    {
        get
        {
            return "N_H_T_17";
        }
    }
    #endregion

    #region Function
    /// <summary>
    /// Hooks every fixed button before any battle input, seeds the sliders and allocates the card,
    /// item and PvP containers that later methods assume are non-null.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(pauseButton).onClick += OnPauseClick;
        UIEventListener.Get(fastForwardButton).onClick += OnFastForwardClick;
        UIEventListener.Get(fullAttackButton).onClick += OnFullAttackClick;

        if (m_BottomLeft != null)
        {
            UIEventListener.Get(m_BottomLeft).onClick += OnBottomUIClick;
        }

        UIEventListener.Get(itemButton1).onClick += OnItem1Click;

        UIEventListener.Get(continueBattleButton).onClick += OnContinueBattleClick;
        UIEventListener.Get(returnButton).onClick += OnReturnClick;

        // Channel indices 0, 1 and 2 map to the BGM, sound effect and voice sliders respectively.
        bgm = Singleton<AudioManager>.Instance.FindChannel(0);
        soundFx = Singleton<AudioManager>.Instance.FindChannel(1);
        voice = Singleton<AudioManager>.Instance.FindChannel(2);

        if (bgm != null)
        {
            sliderBGM.value = bgm.Volume;
        }
        else
        {
            sliderBGM.value = 0;
        }
        if (soundFx != null)
        {
            sliderSound.value = soundFx.Volume;
        }
        else
        {
            sliderSound.value = 0;
        }
        if (voice != null)
        {
            sliderVoice.value = voice.Volume;
        }
        else
        {
            sliderVoice.value = 0;
        }

        // The battle message toggle is only read from Config when local player data exists;
        // otherwise it shows off.
        if (ModuleBase<PlayerDataModule>.Instance.LocalData != null)
        {
            sliderBattleMessage.value = Config.EnableBattleMessageNotification ? 1 : 0;
        }
        else
        {
            sliderBattleMessage.value = 0;
        }

        // Listeners are attached only after the sliders have been seeded, so the seeding
        // assignments above do not reach these handlers.
        EventDelegate.Add(sliderBGM.onChange, BGMValueChanged);
        EventDelegate.Add(sliderSound.onChange, SoundValueChanged);
        EventDelegate.Add(sliderBattleMessage.onChange, OnBattleMessageCheckChange);
        EventDelegate.Add(sliderVoice.onChange, VoiceValueChanged);

        m_dicSpriteBtn = new Dictionary<int, UISpriteBtn>();
        // Item slot 0's icon is registered under key 4, the same key that RefreshSlotItem and
        // LoadBattleItem use for slot 0.
        AddNewSpriteBtn(4, itemIcon1.gameObject);

        m_ListActorUI = new List<ActorUIObj>();
        m_ListUIPosX = new List<float>();
        m_ListUIPosX.Add(123.0f);
        m_ListUIPosX.Add(338.0f);
        m_ListUIPosX.Add(553.0f);
        m_ListUIPosX.Add(768.0f);
        NGUITools.SetActive(m_BottomRight, false);

        m_DicPvP = new Dictionary<long, SpSkillValue>();
        // Collected drops update the counters through DropItemHandler; touch icons stay disabled
        // until the game is paused.
        DropItemManager.Instance.OnPopupCompleted += DropItemHandler;

        TouchIconManager.Instance.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        // Every reward effect, the survival panel and the countdown start hidden; the branches
        // below turn on only those that fit the battle type.
        addCardEffect.gameObject.SetActive(false);
        addGoldEffect.gameObject.SetActive(false);
        addItemEffect.gameObject.SetActive(false);

        survivalInfoGroup.SetActive(false);
        countDownTimeLabel.gameObject.SetActive(false);
        showCountDown = false;
        ShowTimeEndWarning(false);
        
        if (SpPointTweenSlider != null)
        {
            SpPointTweenSlider.sliderValue = 0f;
        }

        curBattleType = ModuleBase<BattleModule>.Instance.GetBattleType();
        // Normal and Activity show all three reward counters and the time limit; Living shows
        // survival stage and points; ASSIST shows only the item counter plus a time limit; PVP
        // shows only the time limit.
        if (curBattleType == BattleType.Normal || curBattleType == BattleType.Activity)
        {
            addCardEffect.gameObject.SetActive(true);
            addGoldEffect.gameObject.SetActive(true);
            addItemEffect.gameObject.SetActive(true);

            BoxLabel.text = ModuleBase<SaveDataMgr>.Instance.GetItem.ToString();
            PetLabel.text = ModuleBase<SaveDataMgr>.Instance.GetCard.ToString();
            GoldLabel.text = ModuleBase<SaveDataMgr>.Instance.GetGold.ToString();
            ShowBattleCountDown(ModuleBase<BattleModule>.Instance.BattleLimitTime);
        }
        else if (curBattleType == BattleType.Living)
        {
            survivalInfoGroup.SetActive(true);

            survivalStageLabel.text = ModuleBase<SaveDataMgr>.Instance.SurvivalStageNumber.ToString();
            survivalPointsLabel.text = ModuleBase<SaveDataMgr>.Instance.SurvivalPoints.ToString();
        }
        else if(curBattleType == BattleType.ASSIST)
        {
            addItemEffect.gameObject.SetActive(true);
            BoxLabel.text = ModuleBase<SaveDataMgr>.Instance.GetItem.ToString();
            ShowBattleCountDown( ModuleBase<BattleModule>.Instance.BattleLimitTime );
        }
        else if( curBattleType == BattleType.PVP )
        {
            ShowBattleCountDown( ModuleBase<BattleModule>.Instance.BattleLimitTime );
        }

        UpdateItemLabel();

        NGUITools.SetActive(bossLifeBarObject, false);

        if (EventTimeLabel.gameObject != null)
        {
            EventTimeTwColor = EventTimeLabel.gameObject.GetComponent<TweenColor>();
        }
    }

    /// <summary>
    /// Wraps a GameObject in a UISpriteBtn under the given key. It is a no-op before Awake
    /// allocates the dictionary or when the object is null, and a duplicate key throws from
    /// Dictionary.Add.
    /// </summary>
    private void AddNewSpriteBtn(int nID, GameObject Obj)
    {
        if (m_dicSpriteBtn == null)
        {
            return;
        }
        if (Obj == null)
        {
            return;
        }
        UISpriteBtn NewBtn = new UISpriteBtn(Obj);
        m_dicSpriteBtn.Add(nID, NewBtn);
    }
    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    private UISpriteBtn GetSpriteBtn(int nID)
    {
        if (m_dicSpriteBtn == null)
        {
            return null;
        }
        if (m_dicSpriteBtn.ContainsKey(nID) == false)
        {
            return null;
        }
        return m_dicSpriteBtn[nID];
    }

    /// <summary>
    /// Toggles pause: a second press takes the same path as the Continue button. Pausing sets
    /// timeScale to 0 and enables touch icons, and OnContinueBattleClick undoes both.
    /// </summary>
    void OnPauseClick(GameObject button)
    {
        if (m_bPauseBattle)
        {
            OnContinueBattleClick(continueBattleButton);
            return;
        }

        TouchIconManager.Instance.enabled = true;

        m_bPauseBattle = true;
        pauseGroup.SetActive(true);
        Time.timeScale = 0;

        DNMTools.PlaySound(ClickSoundName);
    }

    /// <summary>
    /// Each press advances the speed by one step and saves the battle settings.
    /// </summary>
    void OnFastForwardClick(GameObject button)
    {
        OnRefreshFastForward(1);

        this.OnBattleUISetting();

        DNMTools.PlaySound(ClickSoundName);
    }

    /// <summary>
    /// Cycles the speed step. Passing 0 resets to normal speed, and any step past the VIP cap or
    /// past 6 also wraps to 0. For example, with a VIP cap of 2 the presses go X1, X2, then back to
    /// normal with an empty label. If Accelerate_2 were configured as 2.5, the scale would be 1 +
    /// 2.5 * 0.4 = 2.0.
    /// </summary>
    public void OnRefreshFastForward(int nAddStep = 1)    
    {
        int nMaxMultiple = ModuleBase<PlayerDataModule>.Instance.VIPFuncValue(VIPFunction.BattleAccelerate);
        // A missing or zero VIP allowance still permits one speed-up step.
        if (nMaxMultiple <= 0)
        {
            nMaxMultiple = 1;
        }

        fastMultiple += nAddStep;
        if (nAddStep == 0)
        {
            fastMultiple = 0;
        }
        float fVariableVal = 0f;
        if (fastMultiple == 1 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_1");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X1";
        }
        else if (fastMultiple == 2 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_2");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X2";
        }
        else if (fastMultiple == 3 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_3");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X3";
        }
        else if (fastMultiple == 4 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_4");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X4";
        }
        else if (fastMultiple == 5 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_5");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X5";
        }
        else if (fastMultiple == 6 
            && fastMultiple <= nMaxMultiple)
        {
            fVariableVal = ConstDataUtil.GetFVariable("Accelerate_6");
            m_bFastForward = true;
            m_fastForwardLabel.text = "X6";
        }
        else
        {
            fVariableVal = 0f;
            fastMultiple = 0;
            m_bFastForward = false;
            m_fastForwardLabel.text = string.Empty;
        }

        // While paused, only fastTimeScale is stored; OnContinueBattleClick applies it when play
        // resumes.
        fastTimeScale = normalTimeScale + (fVariableVal * fastTimeScaleBase);
        if (m_bPauseBattle == false)
        {
            Time.timeScale = fastTimeScale;
        }
    }

    /// <summary>
    /// The AI creatures are switched before m_bFullAuto is stored, and then the new flag is saved
    /// with the other battle settings.
    /// </summary>
    void OnFullAttackClick(GameObject button)
    {
        bool bNewVal = !m_bFullAuto;
        RefreshFullAutoUI(bNewVal);
        m_bFullAuto = bNewVal;
        OnBattleUISetting( );
        DNMTools.PlaySound(ClickSoundName);
    }

    /// <summary>
    /// Taps on the bottom-left area are forwarded to the AI module as a ground click.
    /// </summary>
    void OnBottomUIClick(GameObject BottomObj)
    {
        if (BottomObj == null)
        {
            return;
        }
        Singleton<DnmAI.DnmAIModule>.Instance.OnGroundClick(BottomObj);
    }

    public void OnBattleUISetting()
    {
        ModuleBase<SaveDataMgr>.Instance.DoSaveBattleSetting( );
    }

    /// <summary>
    /// Fires an actor's special skill when its card has enough special points. If a skill is
    /// already prepared and the special attack's cooldown is running, the prepared skill is swapped
    /// back to the normal skill instead, unless a cut-in is playing. If the special is already the
    /// prepared skill, nothing happens. Only the path that reaches UseSlotSkill plays the drop
    /// effect.
    /// </summary>
    public void OnUseSpSkill(ActorUIObj GetActorUIObj)
    {
        if (GetActorUIObj == null) { return; }
        if (GetActorUIObj.m_SpSkillData.m_nCurSPPoints < GetActorUIObj.m_SpSkillData.m_nCurActorSPCost) 
        {
            return; 
        }
        Creature.CCreature theCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(GetActorUIObj.m_n64ActorID);
        if (theCre == null)
        {
            return;
        }
        if (theCre.m_Attribute == null)
        {
            return;
        }
        if (theCre.m_Attribute.m_SpecialAtk == null)
        {
            return;
        }
        if (theCre.PrepareSkill != null)
        {
            if (theCre.m_SkillCD != null)
            {
                CCoolDownUnit theCD = theCre.m_SkillCD.GetCD(theCre.m_Attribute.m_SpecialAtk.n_COOLDOWN);
                // A cooldown whose total is 0 counts as no cooldown, so the swap only happens for
                // timed cooldowns that are still running.
                if (theCD != null && theCD.m_fSecTotal > 0f && theCD.IsCDing() == true)
                {
                    if (Singleton<CutInController>.Instance.IsPlay == true)
                    {
                        return; //Playing Cut-In
                    }
                    theCre.PrepareSkill = theCre.GetNormalSkill();
                    return;
                }
            }
            if (theCre.PrepareSkill.n_ID == theCre.m_Attribute.m_SpecialAtk.n_ID)
            {
                return; //Same Skill
            }
        }
        Singleton<DnmAI.DnmAIModule>.Instance.UseSlotSkill(theCre.ID, theCre.m_Attribute.m_SpecialAtk);
        GetActorUIObj.SetFxDrop(true);
    }

    void OnSkillCutInCallBack()
    {
        Singleton<DnmAI.DnmAIModule>.Instance.OnCutInFinish();
    }

    void OnSkill1Click(GameObject button)
    {
    }
    void OnSkill2Click(GameObject button)
    {
    }

    /// <summary>
    /// Triggers the skill in slot nIdx for an actor. Any cast in progress is cancelled first and
    /// its casting effect removed. The new skill is refused when the creature has no cooldown
    /// tracker or when its prepared skill is of type 3.
    /// </summary>
    public void ActorUseSkill(long nActorID, int nIdx)
    {
        DnmAI.DnmAIStateMachine aiMachine = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nActorID);
        if (aiMachine == null)
        {
            return;
        }

        Creature.CCreature GetCreature = aiMachine.MyCreature;
        if (GetCreature == null)
        {
            return;
        }

        //Skill
        if (GetCreature.Casting == true)
        {
            GetCreature.Casting = false;
            SKILL_DATA SkilCas = GetCreature.PrepareSkill;
            if (SkilCas != null)
            {
                if (aiMachine.m_Behaviour != null)
                {
                    aiMachine.m_Behaviour.RemoveCastingFx();
                }
            }
        }

        SKILL_DATA GetSkill = GetCreature.GetSlotSkill(nIdx);
        if (GetSkill == null)
        {
            return;
        }

        if (GetCreature.m_SkillCD == null)
        {
            return;
        }

        if (GetCreature.PrepareSkill != null)
        {
            if (GetCreature.PrepareSkill.n_SKILL_TYPE == 3)
            {
                return;
            }
        }
        Singleton<DnmAI.DnmAIModule>.Instance.UseSlotSkill(nActorID, GetSkill);
    }

    /// <summary>
    /// Animates the fill from its current amount down to 0 over the duration the caller set
    /// beforehand.
    /// </summary>
    public void PlayFillTweenCD(TweenFill FillTweener)
    {
        FillTweener.from = FillTweener.fillAmount;
        FillTweener.to = 0f;
        FillTweener.ResetToBeginning();
        FillTweener.PlayForward();
    }

    void OnItem1Click(GameObject button)
    {
        UseItem(0, itemFillTweener1, itemAmountLabel1);
    }

    /// <summary>
    /// Restores the speed chosen before the pause, so fast-forward survives pausing.
    /// </summary>
    void OnContinueBattleClick(GameObject button)
    {
        TouchIconManager.Instance.enabled = false;

        pauseGroup.SetActive(false);
        m_bPauseBattle = false;
        if (m_bFastForward)
        {
            Time.timeScale = fastTimeScale;
        }
        else
        {
            Time.timeScale = normalTimeScale;
        }
    }

	void OnReturnClick(GameObject button)
	{
        DNMTools.ShowMessage(ConstDataUtil.GetUIText(725), ConstDataUtil.GetUIText(522), ConfirmReturnHandler, ConstDataUtil.GetUIText(523), null, false);
	}

    /// <summary>
    /// Sends a forfeit result for the current battle type. For ASSIST, the boss damage reported is
    /// the recorded remaining HP minus the boss's current HP when that is positive: a record of
    /// 5000 against a boss now at 3200 reports 1800, while a missing boss or a boss HP at or above
    /// the record reports 0.
    /// </summary>
    void ConfirmReturnHandler(GameObject go)
    {
        pauseGroup.SetActive(false);
        if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.ASSIST)
        {
            int nAssistDamage = ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_nRemainHP;
            int nBossDamage = 0;
            Creature.CCreature theBoss = Singleton<DnmAI.DnmAIModule>.Instance.GetBoss();
            if (theBoss != null)
            {
                if (nAssistDamage > theBoss.HP)
                {
                    nBossDamage = nAssistDamage - theBoss.HP;
                }
            }
            ModuleBase<AssistModule>.Instance.SendAssistBattleEndToServer(ModuleBase<SaveDataMgr>.Instance.m_AssistInfo.m_AssistOwner, nBossDamage, false);
        }
        else if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.PVP)
        {
            ModuleBase<PVPModule>.Instance.SendPVPBattleEndToServer(false);
        }
        else if (ModuleBase<BattleModule>.Instance.GetBattleType() == BattleType.Living)
        {
            ModuleBase<BattleModule>.Instance.SendBattleEndToServer(false, false,
                (IsReceive) => {
                    if (IsReceive)
                    {
                        BattleResultUIData DataToSend = new BattleResultUIData();
                        DataToSend.bWin = false;
                        Singleton<UIManager>.Instance.Popup(UIName.Battle_Result, DataToSend, false);
                    }
                }
            );
        }
        else
        {
            // Other battle types end the game on the server reply, while the saved battle data is
            // cleared right away without waiting for that reply.
            ModuleBase<BattleModule>.Instance.SendBattleEndToServer(false, false,
                (IsReceive) => {
                    if (IsReceive)
                    {
                        Singleton<DnmAI.DnmAIModule>.Instance.DoGameOver();
                    }
                }
            );
            ModuleBase<SaveDataMgr>.Instance.ClearData();
        }
	}

    public void OnBattleMessageCheckChange()
    {
        if (ModuleBase<PlayerDataModule>.Instance.LocalData == null)
        {
            return;
        }

        // Only a slider value of exactly 1 enables notifications.
        Config.EnableBattleMessageNotification = (sliderBattleMessage.value == 1);
    }

    void BGMValueChanged()
    {
        if ( bgm == null )
        {
            return;
        }
        bgm.Volume = sliderBGM.value;
    }

    void VoiceValueChanged()
    {
        if (voice == null)
        {
            return;
        }
        voice.Volume = sliderVoice.value;
    }

    void SoundValueChanged()
    {
        if ( soundFx == null )
        {
            return;
        }
        soundFx.Volume = sliderSound.value;
    }

    /// <summary>
    /// Uses the item in a slot on the selected actor. Nothing changes when the slot is empty or the
    /// item manager returns no cooldown. Otherwise the fill tweener is set to count down from full
    /// over the cooldown, and a one-shot finish handler clears the item's cooldown in the manager.
    /// When that use consumed the last item, the target is set to 1 and the tween is not played, so
    /// the icon stays covered.
    /// </summary>
    void UseItem(int itemIndex, TweenFill itemFillTweener, UILabel itemAmountLabel)
    {
        if (itemIndex < 0)
        {
            return;
        }

        if (itemFillTweener == null)
        {
            return;
        }

        if (itemAmountLabel == null)
        {
            return;
        }

        int itemCount = ModuleBase<BattleItemManager>.Instance.GetItemAmount(itemIndex);

        if (itemCount <= 0)
        {
            return;
        }

        float fCoolTime = ModuleBase<BattleItemManager>.Instance.UseItem(itemIndex, selectedActorID);
        if (fCoolTime > 0)
        {
            itemFillTweener.ResetToBeginning();
            itemFillTweener.duration = fCoolTime;
            itemFillTweener.from = 1f;
            itemFillTweener.to = 0f;

            itemCount = ModuleBase<BattleItemManager>.Instance.GetItemAmount(itemIndex);
            if (itemCount <= 0)
            {
                itemFillTweener.to = 1.0f;
            }
            else
            {
                EventDelegate.Add(itemFillTweener.onFinished, () =>
                    {
                        ModuleBase<BattleItemManager>.Instance.RemoveItemCD(itemIndex);
                    }, true);
                itemFillTweener.PlayForward();
            }

            itemAmountLabel.text = itemCount.ToString();
            DNMTools.PlaySound(UseItemSoundName);
        }
    }

    /// <summary>
    /// Only slot 0 has a label, so only its count is refreshed.
    /// </summary>
    public void UpdateItemLabel()
    {
        int itemCount;

        itemCount = ModuleBase<BattleItemManager>.Instance.GetItemAmount(0);
        itemAmountLabel1.text = itemCount.ToString();
    }

    /// <summary>
    /// Rebuilds the battle item manager from the current pocket, skipping ids of 0 or below, then
    /// shows slot 0's icon. When slot 0 is empty, its fill tweener is fixed at full with zero
    /// duration, so the icon appears covered.
    /// </summary>
    public void LoadBattleItem()
    {
        PocketItem pocket = ModuleBase<ItemModule>.Instance.CurrentPocket;
        if (pocket == null)
        {
            return;
        }

        List<int> medicinalList = pocket.ListMedicinalFullIDs();
        if (medicinalList == null)
        {
            return;
        }

        ModuleBase<BattleItemManager>.Instance.Startup();
        for (int i = 0; i < medicinalList.Count; i++)
        {
            int ItemIDNumber = medicinalList[i];
            if (ItemIDNumber <= 0)
            {
                continue;
            }

            ModuleBase<BattleItemManager>.Instance.AddItem(ItemIDNumber);
        }

        UISpriteBtn theBtn = null;
        theBtn = GetSpriteBtn(4);
        if (theBtn != null)
        {
            theBtn.SetICON(ModuleBase<BattleItemManager>.Instance.GetSkillID(0));
        }

        int innItemA = ModuleBase<BattleItemManager>.Instance.GetItemAmount(0);
        if (innItemA <= 0 && itemFillTweener1 != null)
        {
            itemFillTweener1.ResetToBeginning();
            itemFillTweener1.duration = 0f;
            itemFillTweener1.from = 1f;
            itemFillTweener1.to = 1f;
        }
    }

    /// <summary>
    /// Shows the dark layer and fills it down to 0 over 0.5 seconds. Because ignoreTimeScale is
    /// false, the fade stalls while paused and speeds up with fast-forward. The one-shot finish
    /// handler hides the layer before calling the caller's callback.
    /// </summary>
    public void DarkBackgroundFade(EventDelegate.Callback onFinishCallback)
    {
        NGUITools.SetActive(darkBackground, true);
        TweenFill masking = TweenFill.Begin(darkBackground, 0.5f, 0f);
        masking.ignoreTimeScale = false;
        EventDelegate.Callback Finish = () =>
        {
            NGUITools.SetActive(darkBackground, false);
            if (onFinishCallback != null)
            {
                onFinishCallback.Invoke();
            }
        };
        EventDelegate.Add(masking.onFinished, Finish, true);
    }

    /// <summary>
    /// Plays the stage intro effect and reports its end through onFinishCallback. The same callback
    /// is also queued on a 5-second timer, so it is reached either by the effect's end detector or
    /// by the timer. When no prefab or instance is available, the callback is invoked immediately
    /// with null.
    /// </summary>
    public void ShowBattleStart(bool bBossAperance, Action<IOperation> onFinishCallback)
    {
        if (onFinishCallback != null)
        {
            m_OnShowTimeEnd += onFinishCallback;
        }
        Invoke("OnShowTimeCallback", 5.0f);

        string battleStart;
        if (bBossAperance)
        {
            battleStart = ModuleBase<BattleModule>.Instance.BossApperanceFxName;
            Debug.Log("========== BossStage ==========");
        }
        else
        {
            battleStart = ModuleBase<BattleModule>.Instance.BattleStartFxName;
            Debug.Log("========== NormalStage ==========");
        }

        GameObject startPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(battleStart);
        if (startPrefab != null)
        {
            GameObject battleStartObject = NGUITools.AddChild(this.gameObject, startPrefab);
            if (battleStartObject == null)
            {
                Debug.Log("========== battleStartObject == null ==========");
                onFinishCallback.Invoke(null);
                return;
            }

            FXPlayEndDetector endDetector = battleStartObject.GetComponent<FXPlayEndDetector>();
            if (endDetector == null)
            {
                endDetector = battleStartObject.AddComponent<FXPlayEndDetector>();
            }

            endDetector.ChangeIgnoreTimeScale(false);
            // Removing the callback before adding it keeps a reused detector from holding the same
            // callback twice.
            endDetector.onFinishCallback -= onFinishCallback;
            endDetector.onFinishCallback += onFinishCallback;
            endDetector.Execute();
          
            // The prefab is handed back to the pool once the instance has been created.
            Singleton<ObjectPoolManager>.Instance.DelPrefab(battleStart);
        }
        else
        {
            Debug.Log("========== startPrefab == null ==========");
            onFinishCallback.Invoke(null);
        }
        Debug.Log("========== ShowBattleStart End ==========");
    }

    /// <summary>
    /// Detaches the queued callbacks before invoking them, so anything queued during the call waits
    /// for the next timer and the same set cannot fire twice from here.
    /// </summary>
    void OnShowTimeCallback()
    {
        if (m_OnShowTimeEnd != null)
        {
            Debug.Log("========== OnShowTimeCallback ==========");
            Action<IOperation> onShowTimeEnd = m_OnShowTimeEnd;
            m_OnShowTimeEnd = null;
            onShowTimeEnd(null);
        }
    }

    /// <summary>
    /// Hides the dark layer and starts filling it to full. The caller's callback runs immediately,
    /// not after the fill, and OnDarkBackgroundEnter is added as a persistent finish listener.
    /// </summary>
    public void ShowBattleEnd(Action onFinishCallback)
    {
        NGUITools.SetActive(darkBackground, false);
        TweenFill masking = TweenFill.Begin(darkBackground, 0.5f, 1.0f);
        EventDelegate.Add(masking.onFinished, OnDarkBackgroundEnter);
        if (onFinishCallback != null)
        {
            onFinishCallback();
        }
    }

    void OnDarkBackgroundEnter()
    {
        Debug.Log("Enter");
    }

    /// <summary>
    /// Replays the win tween from the start. Both finish handlers are one-shot, with the hide
    /// handler added first, so each showing needs a new call.
    /// </summary>
    public void ShowWinSprite(EventDelegate.Callback onFinishCallback)
    {
        NGUITools.SetActive(winTweener.gameObject, true);
        winTweener.ResetToBeginning();
        EventDelegate.Add(winTweener.onFinished, EndShowWinSprite, true);
        if (onFinishCallback != null)
        {
            EventDelegate.Add(winTweener.onFinished, onFinishCallback, true);
        }
        winTweener.Play(forward: true);
    }

    void EndShowWinSprite()
    {
        NGUITools.SetActive(winTweener.gameObject, false);
        Debug.Log("End Show Win Sprtie");
    }
    
    void EndShowLoseSprite()
    {
        NGUITools.SetActive(loseTweener.gameObject, false);
        Debug.Log("End Show Lose Sprtie");
    }

    /// <summary>
    /// Refreshes only the counters that Start made visible for this battle type.
    /// </summary>
    public void UpdateTopUI( )
    {
        if (curBattleType == BattleType.Normal
            || curBattleType == BattleType.Activity)
        {
            GoldLabel.text = ModuleBase<SaveDataMgr>.Instance.GetGold.ToString();
            BoxLabel.text = ModuleBase<SaveDataMgr>.Instance.GetItem.ToString();
            PetLabel.text = ModuleBase<SaveDataMgr>.Instance.GetCard.ToString();
        }
        else if (curBattleType == BattleType.Living)
        {
            // Once the stored stage reaches m_nAllJoin + 1, the localized final-stage text
            // replaces the stage number.
            if ( ModuleBase<SaveDataMgr>.Instance.SurvivalStageNumber >= Singleton<DnmAI.DnmAIModule>.Instance.m_nAllJoin + 1)
            {
                survivalStageLabel.text = "Final";
                survivalStageLabel.text = ConstDataUtil.GetUIText(1088); //Stage Final key 1088
            }
            else
            {
                survivalStageLabel.text = ModuleBase<SaveDataMgr>.Instance.SurvivalStageNumber.ToString();
            }
            survivalPointsLabel.text = ModuleBase<SaveDataMgr>.Instance.SurvivalPoints.ToString();
        }
        else if (curBattleType == BattleType.ASSIST)
        {
            BoxLabel.text = ModuleBase<SaveDataMgr>.Instance.GetItem.ToString();
        }
    }

    /// <summary>
    /// The fill is only written while the bar is shown; hiding it leaves the last value in place.
    /// </summary>
    public void UpdateBossUI(bool bON, float fPer)
    {
        NGUITools.SetActive(bossLifeBarObject, bON);
        if( bON == true )
        {
            bossLife = fPer;
        }
    }

    /// <summary>
    /// Refreshes both cooldown fills of an actor's card: slot skill 0 and, through index -1, the
    /// special skill.
    /// </summary>
    public void UpdateSlotSkillUI(long ActorID)
    {
        Creature.CCreature GetCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(ActorID);
        if (GetCre == null)
        {
            return;
        }
        ActorUIObj GetActorUIObj = this.GetActorUIObj(GetCre.ID);
        if (GetActorUIObj != null)
        {
            if (GetActorUIObj.m_SkillSpriteBtn != null)
            {
                RefreshSlotSkill(GetCre, 0, GetActorUIObj.m_TwFillSlotCD);
                RefreshSlotSkill(GetCre, -1, GetActorUIObj.m_TwFillSpCD);
            }
        }
    }

    /// <summary>
    /// Syncs a cooldown fill with the skill's cooldown. A negative nIdx selects the special skill;
    /// any other value selects that slot. A running cooldown shows its remaining fraction and
    /// counts down over the remaining seconds: 3 s left of 10 gives a fill of 0.3 that reaches 0
    /// after 3 s. An idle cooldown or a missing skill snaps the fill to 0, while a skill with no
    /// timed cooldown leaves the fill untouched. The card's skill lock and silence marker are then
    /// updated.
    /// </summary>
    public void RefreshSlotSkill(Creature.CCreature GetCre, int nIdx, TweenFill FillTweener)
    {
        if (GetCre == null)
        {
            return;
        }

        if (GetCre.m_SkillCD == null)
        {
            return;
        }
        if (FillTweener == null)
        {
            return;
        }

        //Common
        int nCheckID = 0;
        SKILL_DATA Skill = null;
        if (nIdx < 0)
        {
            Skill = GetCre.GetSpSkill();
        }
        else
        {
            Skill = GetCre.GetSlotSkill(nIdx);
        }
        if(Skill != null)
        {
            nCheckID = Skill.n_ID;
            CCoolDownUnit theCD = GetCre.m_SkillCD.GetCD(Skill.n_COOLDOWN);
            if (theCD != null && theCD.m_fSecTotal > 0f)
            {
                if (theCD.IsCDing() == true)
                {
                    //Skill CD tweener
                    float fRss = theCD.m_fSecRemain;
                    float fRssPer = theCD.m_fSecRemain / theCD.m_fSecTotal;
                    FillTweener.duration = fRss;
                    FillTweener.fillAmount = fRssPer;
                    PlayFillTweenCD(FillTweener);
                }
                else
                { //0f
                    FillTweener.duration = 0f;
                    FillTweener.fillAmount = 0f;
                    PlayFillTweenCD(FillTweener);
                }
            }
        }
        else
        {
            //None
            FillTweener.duration = 0f;
            FillTweener.fillAmount = 0f;
            PlayFillTweenCD(FillTweener);
        }
        
        ActorUIObj GetActorUIObj = this.GetActorUIObj(GetCre.ID);
        if (GetActorUIObj != null)
        {
            //Skill Sprite Btn
            if (GetActorUIObj.m_SkillSpriteBtn != null)
            {
                // The skill icon is locked while CanUseSkill(1) fails, and it is greyed for any
                // actor other than the selected one; this method never restores it to full colour.
                bool bByJailed = (GetCre.CanUseSkill(1) == false);
                GetActorUIObj.m_SkillSpriteBtn.Lock(bByJailed);
                if (selectedActorID != GetCre.ID)
                {
                    GetActorUIObj.m_SkillSpriteBtn.SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
                }
            }

            //Actor Sprite Btn
            if (GetActorUIObj.m_ActorSpriteBtn != null)
            {
                // The silence marker follows CanUseSkill(3).
                bool bByJailed = (GetCre.CanUseSkill(3) == false);
                NGUITools.SetActive(GetActorUIObj.m_SilenceObj, bByJailed);
            }
        }
    }

    /// <summary>
    /// Sets AutoAI on every starting creature with a positive id, except that clone models are
    /// forced to auto regardless. The rotating indicator runs while auto is on and is reset to its
    /// start pose when turned off.
    /// </summary>
    public void RefreshFullAutoUI(bool bON)
    {
        if (Singleton<DnmAI.DnmAIModule>.Instance.m_ListInitCre == null)
        {
            return;
        }
        int nCount = Singleton<DnmAI.DnmAIModule>.Instance.m_ListInitCre.Count;
        for (int i = 0; i < nCount; i++)
        {
            Creature.CCreature theCre = Singleton<DnmAI.DnmAIModule>.Instance.m_ListInitCre[i];
            if (theCre == null)
            {
                continue;
            }
            if (theCre.ID <= 0)
            {
                continue;
            }
            theCre.AutoAI = bON;
            if (theCre.IsCloneModel == true)
            {
                theCre.AutoAI = true;
            }
        }
        if (m_TwRotationFullAuto != null)
        {
            if (bON == false)
            {
                m_TwRotationFullAuto.ResetToBeginning();
            }
            m_TwRotationFullAuto.enabled = bON;
        }
    }
    /// <summary>
    /// Item locks are only refreshed for the selected actor, because items are used on that actor.
    /// </summary>
    public void UpdateItemUI(long ActorID)
    {                 
        if (ActorID != this.selectedActorID)
        {
            return;
        }        
        Creature.CCreature GetCre = Singleton<DnmAI.DnmAIModule>.Instance.GetCreature(ActorID);
        if (GetCre == null)
        {
            return;
        }
        RefreshSlotItem(GetCre, 0);
        this.UpdateItemLabel();
    }
    /// <summary>
    /// Locks an item button while the creature cannot use items. Slot indices 0, 1 and 2 map to
    /// keys 4, 5 and 6; any other index maps to key 0, which has no button.
    /// </summary>
    public void RefreshSlotItem(Creature.CCreature GetCre, int nIdx)
    {
        if (GetCre == null)
        {
            return;
        }
        bool bLocked = false;
        int nCheckID = 0;
        if (nIdx == 0)
        {
            nCheckID = 4;
        }
        else if (nIdx == 1)
        {
            nCheckID = 5;
        }
        else if (nIdx == 2)
        {
            nCheckID = 6;
        }

        bLocked = (GetCre.CanUseItem() == false);

        UISpriteBtn theBtn = GetSpriteBtn(nCheckID);
        if (theBtn != null)
        {
            theBtn.Lock(bLocked);
        }
    }

    /// <summary>
    /// Ids of 0 or below are ignored. The selection and focus highlight always change, but the
    /// skill and item refresh is skipped while the group UI is locked and isSelect is true.
    /// </summary>
    public void ActorSelected(long actorID, bool isSelect)
    {
        if (actorID <= 0)
        {
            return;
        }

        selectedActorID = actorID;
        FocusActorUI( actorID );
        if (m_bLockGroupUI == true && isSelect == true)
        {
            return;
        }
        UpdateSlotSkillUI(actorID);
        UpdateItemUI(actorID);
    }

    /// <summary>
    /// Selects the next usable actor through the same path as clicking its model; when no other
    /// actor qualifies, the current one is clicked again.
    /// </summary>
    public void ActorSeclectNext()
    {
        long nNextActorID = GetNextActor();
        ClickActorModel(nNextActorID);
    }

    /// <summary>
    /// Waits for the end of the frame before sending, and a MainChar without a receiver is not an
    /// error.
    /// </summary>
    System.Collections.IEnumerator SetActorGrade()
    {
        yield return new WaitForEndOfFrame();
        if (MainChar != null)
        {
            MainChar.SendMessage("SetActorGrade", currentGrade, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Frees unused assets, then reloads the current scene.
    /// </summary>
    public void ChangeScene()
    {
        Resources.UnloadUnusedAssets();
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Each step is clamped: up stops at 3, and PowerDown stops at 0.
    /// </summary>
    public void PowerUp()
    {
        if (currentGrade < 3)
            currentGrade++;
        StartCoroutine(SetActorGrade());
    }

    public void PowerDown()
    {
        if (currentGrade > 0)
            currentGrade--;
        StartCoroutine(SetActorGrade());
    }

    /// <summary>
    /// Adds a collected drop to the saved battle totals and plays the matching gain effect. Cards
    /// and fragments both count toward the card total, gold is widened to ulong, and any other drop
    /// type only refreshes the labels.
    /// </summary>
    void DropItemHandler(AbstractPopupIcon target)
    {
        DropItemIcon icon = target as DropItemIcon;
        if (icon != null)
        {
            BattleDropData dropData = icon.DropData;

            switch (dropData.type)
            {
                case DropType.Gold:
                    ModuleBase<SaveDataMgr>.Instance.GetGold += (ulong)dropData.num;
                    addGoldEffect.Execute();
                    break;
                case DropType.Card:
                case DropType.Fragment:
                    ModuleBase<SaveDataMgr>.Instance.GetCard += dropData.num;
                    addCardEffect.Execute();
                    break;
                case DropType.Item:
                    ModuleBase<SaveDataMgr>.Instance.GetItem += dropData.num;
                    addItemEffect.Execute();
                    break;
            }
            UpdateTopUI( );
        }
    }

    public void ShowBossEscape(bool bShow)
    {
        if (bossEscapingIndicator == null)
        {
            return;
        }

        bossEscapingIndicator.SetActive(bShow);
    }

    /// <summary>
    /// Living battles only: the stage shown is the AI module's current mob-join count plus 1.
    /// </summary>
    public void AddSurvivalStage()
    {
        if (curBattleType != BattleType.Living)
        {
            return;
        }
        ModuleBase<SaveDataMgr>.Instance.SurvivalStageNumber = Singleton<DnmAI.DnmAIModule>.Instance.m_nCurMobJoin + 1;

        if (addSurvivalStageEffect != null)
        {
            addSurvivalStageEffect.Execute();
        }

        UpdateTopUI();
    }

    /// <summary>
    /// Living battles only; zero or negative amounts are ignored.
    /// </summary>
    public void AddSurvivalPoints(int nAddPoints)
    {
        if (curBattleType != BattleType.Living)
        {
            return;
        }

        if (nAddPoints <= 0)
        {
            return;
        }

        ModuleBase<SaveDataMgr>.Instance.SurvivalPoints += nAddPoints;

        if (addSurvivalPointsEffect != null)
        {
            addSurvivalPointsEffect.Execute();
        }

        UpdateTopUI();
    }

    /// <summary>
    /// Called every frame, but only writes when the whole second changes. For example, 75 seconds
    /// becomes "01:15". Values at or below 0 show "00:00" and store 0, so later non-positive values
    /// are skipped. The warning is switched on here but never off.
    /// </summary>
    void SetCountDownTime(int nSeconds)
    {
        if (currentRemainTime == nSeconds)
        {
            return;
        }


        if (nSeconds <= 0)
        {
            countDownTimeLabel.text = "00:00";
            countDownTimeLabel.gameObject.SetActive(true);
            currentRemainTime = 0;
            return;            
        }
        int min = nSeconds / 60;
        int sec = nSeconds % 60;

        string strMin = string.Format("{0:00}", min);
        string strSec = string.Format("{0:00}", sec);

        countDownTimeLabel.text = strMin + ":" + strSec;
        countDownTimeLabel.gameObject.SetActive(true);
        if (nSeconds <= warningStartTime)
        {
            ShowTimeEndWarning(true);
        }
        currentRemainTime = nSeconds;
    }

    /// <summary>
    /// Cards and PvP trackers are ticked before the countdown, because the countdown return below
    /// would skip them. Remaining time is the limit minus the whole seconds run: a 180 s limit
    /// after 165.7 s gives 15, which shows "00:15" and starts the warning.
    /// </summary>
    void Update()
    {
        UpdateActorUI();
        UpdatePvPValue();

        if (showCountDown == false || battleLimitTime <= 0)
        {
            return;
        }

        int remainSecond = battleLimitTime - (int)Singleton<DnmAI.DnmAIModule>.Instance.m_fRunGameSec;
        SetCountDownTime(remainSecond);
    }

    /// <summary>
    /// 顯示戰鬥倒數計時
    /// </summary>
    /// <param name="nLimitTime">小於等於0表示不顯示</param>
    public void ShowBattleCountDown(int nLimitTime)
    {
        // A limit of 0 or below turns the countdown off.
        if (nLimitTime <= 0)
        {
            battleLimitTime = 0;
            showCountDown = false;
            return;            
        }
        battleLimitTime = nLimitTime;
        showCountDown = true;
        SetCountDownTime(battleLimitTime);
        // Only a boss bar that is already active is moved to local y -80; a bar shown later keeps
        // its original position.
        if (bossLifeBarObject != null)
        {
            if (bossLifeBarObject.activeSelf == true)
            {
                Vector3 pos = bossLifeBarObject.transform.localPosition;
                pos.y = -80f;
                bossLifeBarObject.transform.localPosition = pos;
            }
        }
    }

    void ShowTimeEndWarning(bool bWarning)
    {
        if (timeEndWarningTween == null)
        {
            return;
        }
        // The tween's enabled flag is only written when it changes.
        if (timeEndWarningTween.enabled == bWarning)
        {
            return;
        }
        timeEndWarningTween.enabled = bWarning;
    }

    /// <summary>
    /// Positive ids refer to player cards, and negative ids to PvP opponents tracked in m_DicPvP.
    /// An id of 0 or a cost of 0 or less changes nothing.
    /// </summary>
    public void UpdateSpSkillUIAfterUse(long n64ActorID, int nCost)
    {
        if (nCost <= 0)
        {
            return;
        }
        if (n64ActorID > 0)
        {
            ActorUIObj GetObj = GetActorUIObj(n64ActorID);
            if (GetObj != null)
            {
                GetObj.OnUseSkillUI();
            }
        }
        if (n64ActorID < 0)
        {
            SpSkillValue theSp = GetPvPDValue(n64ActorID);
            if (theSp != null)
            {
                theSp.OnUsed(nCost);
            }
        }
    }

    /// <summary>
    /// Brings each card's special points up to one below its maximum when lower, then resets its
    /// timer and slider index to 3 and runs one Update so the display reflects the change.
    /// </summary>
    public void FillMaxSpValue()
    {
        if (m_ListActorUI == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData.m_nCurSPPoints < m_ListActorUI[i].m_SpSkillData.m_nCostMax)
            {
                m_ListActorUI[i].m_SpSkillData.m_nCurSPPoints = m_ListActorUI[i].m_SpSkillData.m_nCostMax - 1;
            }
            m_ListActorUI[i].m_SpSkillData.m_fCurUpdateTime = 0f;
            m_ListActorUI[i].m_SpSkillData.m_nSPSliderIdx = 3;
            m_ListActorUI[i].m_SpSkillData.Update();
        }
    }

    /// <summary>
    /// Builds a portrait card for the actor with this id from the card prefab and appends it to
    /// m_ListActorUI. Named children of the prefab are bound to the card's buttons, effects, HP
    /// bars and special-point display. m_nInitIndex records the card's list position at creation so
    /// ResetActorUI can restore the order. Ids of 0 or below, a missing group or prefab, or a
    /// creature that is not a CActor with constant data produce no card.
    /// </summary>
    public void AddActorUIObj(long nID, Vector3 vPosUI, bool bShow)
    {
        if (nID <= 0)
        {
            return;
        }
        if (m_GroupActorUI == null)
        {
            return;
        }
        if (m_Prefab_ActorUIObj == null)
        {
            return;
        }

        Creature.CCreature theCre = null;
        // The search stops at the first creature whose ID equals nID.
        for (int i = 0; i < Singleton<DnmAI.DnmAIModule>.Instance.m_ListInitCre.Count; i++)
        {
            theCre = Singleton<DnmAI.DnmAIModule>.Instance.m_ListInitCre[i];
            if (theCre == null)
            {
                continue;
            }
            if (theCre.ID == nID)
            {
                break;
            }
        }
        if (theCre == null)
        {
            return;
        }
        CActor theActor = theCre as CActor;
        if (theActor == null)
        {
            return;
        }
        if (theActor.m_ConstData == null)
        {
            return;
        }

        GameObject NewObj = NGUITools.AddChild(m_GroupActorUI, m_Prefab_ActorUIObj);
        if (NewObj == null)
        {
            return;
        }

        GameObject ObjActor = NewObj.FindInChild("ActorDnmIcon");
        GameObject ObjSkill = NewObj.FindInChild("SkillIcon1");
        GameObject ObjActorNormal = NewObj.FindInChild("ActorTextNormal");
        GameObject ObjActorGain = NewObj.FindInChild("ActorTextUse");
        GameObject ObjSkillCD = NewObj.FindInChild("SkillCDSprite");
        GameObject ObjActorCD = NewObj.FindInChild("ActorIconCD");
        GameObject ObjActorHp = NewObj.FindInChild("UI_HP_BAR");
        GameObject ObjActorHpDamage = NewObj.FindInChild("UI_HP_BAR_DAMAGE");


        ActorUIObj theNewObj = new ActorUIObj();
        if (theNewObj == null)
        {
            return;
        }

        theNewObj.m_n64ActorID = nID;
        theNewObj.m_RootNodeObj = NewObj;
        theNewObj.m_RootTrans = NewObj.transform;
        theNewObj.m_ActorSpriteBtn = new UISpriteBtn(ObjActor);
        theNewObj.m_SkillSpriteBtn = new UISpriteBtn(ObjSkill);
        theNewObj.m_SpSkillData = new SpSkillViewValue();
        theNewObj.m_TwAlphaPanel = NewObj.GetComponent<TweenAlpha>();
        theNewObj.m_TwPos = NewObj.GetComponent<TweenPosition>();
        theNewObj.m_vInitPos = vPosUI;
        theNewObj.m_bInitActive = bShow;

        theNewObj.m_ActorBgFocus = NewObj.FindInChild("ActorBgFocus");
        theNewObj.m_ActorFinger = NewObj.FindInChild("ActorFinger");
        theNewObj.m_DragOverSkillFx = NewObj.FindInChild("U_FIGHT_FX_06");
        theNewObj.m_DropSkillFx = NewObj.FindInChild("U_FIGHT_FX_07");
        theNewObj.m_PressOnActorFx = NewObj.FindInChild("U_FIGHT_FX_05");
        theNewObj.m_DragTipFx = NewObj.FindInChild("U_FIGHT_FX_08");
        theNewObj.m_SilenceObj = NewObj.FindInChild("ActorSilence");
        theNewObj.m_ActorFront = NewObj.FindInChild("ActorFront");
        theNewObj.m_SkillChargeBar = NewObj.FindInChild("ActorBar");
        theNewObj.m_SkillEmptyBg = NewObj.FindInChild("SkillEmptyBg");

        if (ObjActor != null)
        {
            theNewObj.m_ColliderActor = ObjActor.collider;
        }
        if (ObjSkill != null)
        {
            theNewObj.m_ColliderSkill = ObjSkill.collider;
        }
        if (theNewObj.m_SkillEmptyBg != null)
        {
            NGUITools.SetActive(theNewObj.m_SkillEmptyBg, false);
        }
        // Both HP bars start hidden; the main bar is still preset to the actor's current HP
        // fraction.
        if (ObjActorHp != null)
        {
            NGUITools.SetActive(ObjActorHp, false);
        }
        if (ObjActorHpDamage != null)
        {
            NGUITools.SetActive(ObjActorHpDamage, false);
        }
        if (ObjActorHp != null)
        {
            theNewObj.m_UI_HP_BAR = ObjActorHp.GetComponent<UISlider>();
            if (theNewObj.m_UI_HP_BAR != null)
            {
                theNewObj.m_UI_HP_BAR.value = theActor.PerHP;
            }
        }
        if (ObjActorHpDamage != null)
        {
            theNewObj.m_UI_HP_BAR_Damage = ObjActorHpDamage.GetComponent<UISlider>();
            theNewObj.m_TwSliderDamageBar = ObjActorHpDamage.GetComponent<TweenSlider>();
        }

        if (theNewObj.m_RootTrans != null)
        {
            theNewObj.m_RootTrans.localPosition = vPosUI;
        }
        if (theNewObj.m_PressOnActorFx != null)
        {
            theNewObj.m_PressOnFxTrans = theNewObj.m_PressOnActorFx.transform;
        }
        if (theNewObj.m_DropSkillFx != null)
        {
            GameObject ObjDrop = theNewObj.m_DropSkillFx.FindInChild("ring02_00");
            if (ObjDrop != null)
            {
                theNewObj.m_TwAlphaDrop = ObjDrop.GetComponent<TweenAlpha>();
                theNewObj.m_TwScaleDrop = ObjDrop.GetComponent<TweenScale>();
            }
            GameObject ObjDropBG = theNewObj.m_DropSkillFx.FindInChild("U_MAIN_006_FX");
            if (ObjDropBG != null)
            {
                theNewObj.m_TwAlphaBG = ObjDropBG.GetComponent<TweenAlpha>();
            }
        }

        if (theNewObj.m_SpSkillData != null)
        {
            theNewObj.m_SpSkillData.m_TextNormal = ObjActorNormal;
            theNewObj.m_SpSkillData.m_TextUse = ObjActorGain;
            theNewObj.m_SpSkillData.m_LabNormal = (ObjActorNormal != null ? ObjActorNormal.GetComponent<UILabel>() : null);
            theNewObj.m_SpSkillData.m_LabUse = (ObjActorGain != null ? ObjActorGain.GetComponent<UILabel>() : null);
            theNewObj.m_SpSkillData.m_SpTweenFill = (theNewObj.m_SkillChargeBar != null ? theNewObj.m_SkillChargeBar.GetComponent<TweenFill>() : null);
            theNewObj.m_SpSkillData.m_Listenr += theNewObj.SetFxPressOn;
            SKILL_DATA theSp = theActor.GetSpSkill();
            if (theSp != null)
            {
                theNewObj.m_SpSkillData.m_nCurActorSPCost = theSp.n_COST;
            }
            theNewObj.m_SpSkillData.Init();
            // Recharge duration is n_Strength_Speed * 0.1, floored at m_nSpFastest. For example,
            // 50 gives 5.0, raised to 8 if the floor is 8.
            theNewObj.m_SpSkillData.m_fDuration = (float)theActor.m_ConstData.n_Strength_Speed * 0.1f;
            if (theNewObj.m_SpSkillData.m_fDuration < Singleton<DnmFightModule>.Instance.m_nSpFastest)
            {
                theNewObj.m_SpSkillData.m_fDuration = Singleton<DnmFightModule>.Instance.m_nSpFastest;
            }

            if (ObjActorCD != null)
            {
                theNewObj.m_TwFillSpCD = ObjActorCD.GetComponent<TweenFill>();
            }
        }

        // Actors without a slot-0 skill get the empty background and no slot cooldown fill, so
        // ClickSlotSkill ignores their skill icon.
        SKILL_DATA theSlotSkill = theActor.GetSlotSkill(0);
        if (theSlotSkill != null)
        {
            theNewObj.SetSkillIcon(theSlotSkill.n_ID);
            if (ObjSkillCD != null)
            {
                theNewObj.m_TwFillSlotCD = ObjSkillCD.GetComponent<TweenFill>();
            }
        }
        else
        {
            if (theNewObj.m_SkillSpriteBtn != null)
            {
                if (theNewObj.m_SkillSpriteBtn.m_Texture != null)
                {
                    theNewObj.m_SkillSpriteBtn.m_Texture.enabled = true;
                }
            }
            if (theNewObj.m_SkillEmptyBg != null)
            {
                NGUITools.SetActive(theNewObj.m_SkillEmptyBg, true);
            }
        }

        UIEventListener.Get(ObjActor).onClick += OnClickActorIcon;
        UIEventListener.Get(ObjActor).onPress += OnPressActorIcon;
        UIEventListener.Get(ObjActor).onDragOut += OnDragOutActorIcon;
        UIEventListener.Get(ObjSkill).onClick += OnClickSkillIcon;
        UIEventListener.Get(theNewObj.m_ActorFront).onClick += OnClickActorFront;
        // The skill icon's drag-over goes to OnDropSkillIcon, so the special fires as soon as a
        // drag started on this card's actor icon passes over its skill icon.
        UIEventListener.Get(ObjSkill).onDragOver += OnDropSkillIcon;
        UIEventListener.Get(ObjSkill).onDragOut += OnDragOutSkillIcon;

        // A negative n_TEXTURES means the icon grade is taken from the avatar's grade minus one,
        // clamped at 0 (grade 3 gives 2). Without an avatar, the negative value is passed
        // unchanged.
        int nShowGrade = theActor.m_ConstData.n_TEXTURES;
        if (theActor.m_ConstData.n_TEXTURES < 0)
        {
            if (theActor.m_Avatar != null)
            {
                nShowGrade = theActor.m_Avatar.m_nGrade - 1;
                if (nShowGrade < 0)
                {
                    nShowGrade = 0;
                }
            }
        }
        theNewObj.SetActorIcon(theActor.m_ConstData.n_ID, nShowGrade);

        theNewObj.SetActive(bShow);
        m_ListActorUI.Add(theNewObj);
        theNewObj.m_nInitIndex = m_ListActorUI.Count - 1;
        if (theNewObj.m_nInitIndex < 0)
        {
            theNewObj.m_nInitIndex = 0;
        }
    }

    /// <summary>
    /// Registers one special-point tracker per PvP opponent. Ids must be negative and the creature
    /// must be a CPVPMob; ids already present are ignored. The recharge duration follows the same
    /// 0.1-per-point rule and floor as player cards.
    /// </summary>
    public void AddPvPSkillValue( Creature.CCreature GetCrePvP )
    {
        if( m_DicPvP == null )
        {
            return;
        }
        if (GetCrePvP == null)
        {
            return;
        }
        if (GetCrePvP.ID >= 0)
        {
            return; //PvP ID Must < 0
        }
        if (m_DicPvP.ContainsKey(GetCrePvP.ID) == true)
        {
            return; //Exist
        }
        CPVPMob CreMob = GetCrePvP as CPVPMob;
        if (CreMob == null)
        {
            return;
        }

        SpSkillValue theNew = new SpSkillValue();
        theNew.Init();
        theNew.m_fDuration = (float)CreMob.m_ConstData.n_Strength_Speed * 0.1f;
        if (theNew.m_fDuration < Singleton<DnmFightModule>.Instance.m_nSpFastest)
        {
            theNew.m_fDuration = Singleton<DnmFightModule>.Instance.m_nSpFastest;
        }
        m_DicPvP.Add(GetCrePvP.ID, theNew);
    }

    public void UpdatePvPValue()
    {
        if (m_DicPvP == null)
        {
            return;
        }
        if (m_DicPvP.Count <= 0)
        {
            return;
        }
        foreach (KeyValuePair<long, SpSkillValue> val in m_DicPvP)
        {
            if (val.Value != null)
            {
                val.Value.Update();
            }
        }
    }

    /// <summary>
    /// Shows or hides the pause, speed and auto buttons together, then selects the actor with bON
    /// as the isSelect flag.
    /// </summary>
    public void ShowUIObject(long nActorID, bool bON)
    {
        if (pauseButton != null)
        {
            NGUITools.SetActive(pauseButton, bON);
        }
        if (fastForwardButton != null)
        {
            NGUITools.SetActive(fastForwardButton, bON);
        }
        if (fullAttackButton != null)
        {
            NGUITools.SetActive(fullAttackButton, bON);
        }

        ActorSelected(nActorID, bON);
    }

    public void UpdateActorUI()
    {
        if (m_ListActorUI == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            m_ListActorUI[i].UpdateObj();
        }
    }

    /// <summary>
    /// Highlights the card of the given actor and dims all others. Cards without a focus background
    /// or finger marker are left as they are. The normal special-point label is dark in both
    /// states; only the use label brightens for the focused card.
    /// </summary>
    public void FocusActorUI(long n64ActorID)
    {
        if (m_ListActorUI == null)
        {
            return;
        }

        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            ActorUIObj GetObj = m_ListActorUI[i];
            if (GetObj == null)
            {
                continue;
            }
            if (GetObj.m_ActorBgFocus == null)
            {
                continue;
            }
            if (GetObj.m_ActorFinger == null)
            {
                continue;
            }
            if (n64ActorID != GetObj.m_n64ActorID)
            {
                NGUITools.SetActive(GetObj.m_ActorBgFocus, false);
                GetObj.m_ActorSpriteBtn.SetColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));

                UISprite ActorLableBg = GetObj.m_ActorFront.GetComponent<UISprite>();
                if (ActorLableBg != null)
                {
                    ActorLableBg.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                }
                UISprite SpBarBg = GetObj.m_SkillChargeBar.GetComponent<UISprite>();
                if (SpBarBg != null)
                {
                    SpBarBg.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                }

                UILabel SpLableBack = GetObj.m_SpSkillData.m_LabNormal.GetComponent<UILabel>();
                if (SpLableBack != null)
                {
                    SpLableBack.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                }
                UILabel SpLableUse = GetObj.m_SpSkillData.m_LabUse.GetComponent<UILabel>();
                if (SpLableUse != null)
                {
                    SpLableUse.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                }
            }
            else
            {
                NGUITools.SetActive(GetObj.m_ActorBgFocus, true);
                GetObj.m_ActorSpriteBtn.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

                UISprite ActorLableBg = GetObj.m_ActorFront.GetComponent<UISprite>();
                if (ActorLableBg != null)
                {
                    ActorLableBg.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }
                UISprite SpBarBg = GetObj.m_SkillChargeBar.GetComponent<UISprite>();
                if (SpBarBg != null)
                {
                    SpBarBg.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }

                UILabel SpLableBack = GetObj.m_SpSkillData.m_LabNormal.GetComponent<UILabel>();
                if (SpLableBack != null)
                {
                    SpLableBack.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
                }
                UILabel SpLableUse = GetObj.m_SpSkillData.m_LabUse.GetComponent<UILabel>();
                if (SpLableUse != null)
                {
                    SpLableUse.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Looks a card up by the instance id of its root object, as opposed to the actor-id overload
    /// below.
    /// </summary>
    public ActorUIObj GetActorUIObj(int nUnityUniID)
    {
        if (m_ListActorUI == null)
        {
            return null;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (nUnityUniID == m_ListActorUI[i].m_RootNodeObj.GetInstanceID())
            {
                return m_ListActorUI[i];
            }
        }
        return null;
    }

    public ActorUIObj GetActorUIObj(long n64ActorID)
    {
        if (m_ListActorUI == null)
        {
            return null;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (n64ActorID == m_ListActorUI[i].m_n64ActorID)
            {
                return m_ListActorUI[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for ids without a tracker, which includes every non-negative id.
    /// </summary>
    public SpSkillValue GetPvPDValue(long n64ActorID)
    {
        if (m_DicPvP == null)
        {
            return null;
        }

        if (m_DicPvP.ContainsKey(n64ActorID) == false)
        {
            return null;
        }

        return m_DicPvP[n64ActorID];
    }

    /// <summary>
    /// Starts a potential drag from an actor icon. The gate is closed first and reopened only if
    /// the pressed icon's actor has enough special points. Drag tips are hidden on every card and
    /// shown on that one while the press is held.
    /// </summary>
    public void OnPressActorIcon(GameObject ActorIcon, bool state)
    {
        m_InvalidOP = true;
        if (ActorIcon == null)
        {
            return;
        }
        if (ActorIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            NGUITools.SetActive(m_ListActorUI[i].m_DragTipFx, false);
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (UICamera.currentTouch.pressed != m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData.m_nCurSPPoints >= m_ListActorUI[i].m_SpSkillData.m_nCurActorSPCost)
            {
                m_InvalidOP = false;
                if (state == true)
                {
                    NGUITools.SetActive(m_ListActorUI[i].m_DragTipFx, true);
                }
            }
            m_ListActorUI[i].m_SpSkillData.UpdateUIState();
        }
    }
    /// <summary>
    /// Moves the press effect with the finger while a drag from an affordable actor is in progress.
    /// </summary>
    public void OnDragActorIcon(GameObject ActorIcon, Vector2 delta)
    {
        if (m_InvalidOP == true)
        {
            return;
        }
        if (ActorIcon == null)
        {
            return;
        }
        if (ActorIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (UICamera.currentTouch.pressed != m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData.m_nCurSPPoints < m_ListActorUI[i].m_SpSkillData.m_nCurActorSPCost)
            {
                continue;
            }
            m_ListActorUI[i].m_PressOnFxTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
        }
    }

    /// <summary>
    /// Leaving any actor icon hides the drag tip on every card.
    /// </summary>
    public void OnDragOutActorIcon(GameObject ActorIcon)
    {
        if (ActorIcon == null)
        {
            return;
        }
        if (ActorIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            NGUITools.SetActive(m_ListActorUI[i].m_DragTipFx, false);
        }
    }

    /// <summary>
    /// When the drag started on a card's actor icon and is now over that same card's skill icon,
    /// the press effect snaps onto the skill icon's drop spot. The loop stops at the first card
    /// matched this way.
    /// </summary>
    public void OnDragOverSkillIcon(GameObject SkillDnmIcon)
    {
        if (m_InvalidOP == true)
        {
            return;
        }
        if (SkillDnmIcon == null)
        {
            return;
        }
        if (SkillDnmIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }


            if (UICamera.currentTouch.pressed != m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (UICamera.currentTouch.current != m_ListActorUI[i].m_SkillSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SpSkillData == null)
            {
                break;
            }
            if (m_ListActorUI[i].m_SpSkillData.m_nCurSPPoints < m_ListActorUI[i].m_SpSkillData.m_nCurActorSPCost)
            {
                break;
            }
            m_ListActorUI[i].m_PressOnFxTrans.localPosition = m_ListActorUI[i].m_DragOverSkillFx.transform.localPosition;
            m_ListActorUI[i].SetFxDragOver(true);
            break;
        }
    }

    /// <summary>
    /// Returns the press effect of the card being dragged to its actor icon position and turns off
    /// the hover effect.
    /// </summary>
    public void OnDragOutSkillIcon(GameObject SkillDnmIcon)
    {
        if (m_InvalidOP == true)
        {
            return;
        }
        if (SkillDnmIcon == null)
        {
            return;
        }
        if (SkillDnmIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (UICamera.currentTouch.pressed != m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            m_ListActorUI[i].m_PressOnFxTrans.localPosition = m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject.transform.localPosition;
            m_ListActorUI[i].SetFxDragOver(false);
            break;
        }
    }

    /// <summary>
    /// Completes the drag: the card whose actor icon started the drag and whose skill collider was
    /// reached fires its special through OnUseSpSkill. The hover effect is cleared, the actor is
    /// optionally selected and listeners are told which actor used it.
    /// </summary>
    public void OnDropSkillIcon(GameObject SkillDnmIcon)
    {
        if (m_InvalidOP == true)
        {
            return;
        }
        if (SkillDnmIcon == null)
        {
            return;
        }
        if (SkillDnmIcon.collider == null)
        {
            return;
        }
        if (UICamera.currentTouch == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (UICamera.currentTouch.pressed != m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_Collider == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_Collider != SkillDnmIcon.collider)
            {
                continue;
            }
            OnUseSpSkill(m_ListActorUI[i]);

            m_ListActorUI[i].SetFxDragOver(false);

            if (ms_bDragSelect == true)
            {
                ClickActorModel(m_ListActorUI[i].m_n64ActorID);
            }
            //Need To Hide Tip
            if (m_SpSkillListener != null)
            {
                m_SpSkillListener(m_ListActorUI[i].m_n64ActorID);
            }

            break;
        }
    }

    /// <summary>
    /// Every card whose actor icon matches the clicked object forwards the click to its actor
    /// model.
    /// </summary>
    public void OnClickActorIcon(GameObject ActorDnmIcon)
    {
        if (ActorDnmIcon == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorSpriteBtn.m_DnmIcon.gameObject != ActorDnmIcon)
            {
                continue;
            }
            ClickActorModel(m_ListActorUI[i].m_n64ActorID);
        }
    }

    public void OnClickActorFront(GameObject ActorFront)
    {
        if (ActorFront == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorFront == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ActorFront != ActorFront)
            {
                continue;
            }
            ClickActorModel(m_ListActorUI[i].m_n64ActorID);
        }
    }

    /// <summary>
    /// Routes the click through the actor's behaviour, as a tap on the model in the scene would;
    /// actors without an AI machine, behaviour or model object are ignored.
    /// </summary>
    public void ClickActorModel(long nActorID)
    {
        DnmAI.DnmAIStateMachine theAI = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nActorID);
        if (theAI == null)
        {
            return;
        }
        if (theAI.m_Behaviour == null)
        {
            return;
        }
        if (theAI.m_ActorObj == null)
        {
            return;
        }
        theAI.m_Behaviour.OnActorClick(theAI.m_ActorObj);
    }

    /// <summary>
    /// Clicking a skill icon triggers slot 0 of that card's actor.
    /// </summary>
    public void OnClickSkillIcon(GameObject SkillDnmIcon)
    {
        if (SkillDnmIcon == null)
        {
            return;
        }
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_DnmIcon == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_SkillSpriteBtn.m_DnmIcon.gameObject != SkillDnmIcon)
            {
                continue;
            }
            ClickSlotSkill(m_ListActorUI[i].m_n64ActorID, 0, m_ListActorUI[i].m_TwFillSlotCD);
        }
    }

    /// <summary>
    /// A running cooldown fill, shown by an enabled tweener, blocks the click; cards without a slot
    /// fill can never trigger it here.
    /// </summary>
    void ClickSlotSkill(long nActorID, int nIdx, TweenFill FillTweener)
    {
        if (FillTweener == null)
        {
            return;
        }
        if (FillTweener.enabled == true)
        {
            return;
        }
        DnmAI.DnmAIStateMachine theAI = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nActorID);
        if (theAI == null)
        {
            return;
        }
        ActorUseSkill(nActorID, nIdx);
    }

    /// <summary>
    /// Fades out an actor's card, then closes the gap it leaves. A fade already in progress makes
    /// the call a no-op. Example: cards A, B, C and D are shown in slots 0 to 3 and E is hidden.
    /// Fading A hides it, reveals E on the first fade, slides B, C, D and E to x 123, 338, 553 and
    /// 768, and reorders the list to B, C, D, E, A.
    /// </summary>
    public void TwAlphaActorUI(long nActorID, bool bSkipTween)
    {
        if (nActorID <= 0)
        {
            return;
        }

        ActorUIObj ActorUIObj = GetActorUIObj(nActorID);
        if(ActorUIObj == null)
        {
            return;
        }
        if( ActorUIObj.m_TwAlphaPanel == null )
        {
            return;
        }

        TweenAlpha Tw = ActorUIObj.m_TwAlphaPanel;
        if (Tw.enabled == true)
        {
            return;
        }
        Tw.from = 1.0f;
        Tw.to = 0.0f;
        Tw.ResetToBeginning();
        Tw.PlayForward();

        EventDelegate.Callback OnShiftCallback = () =>
            {
                if (m_ListActorUI == null)
                {
                    return;
                }
                if (m_ListUIPosX == null)
                {
                    return;
                }

                int nIdx = 0;
                // Finds the faded card's index. Active cards before it are passed over, so if the
                // actor is not in the list, nIdx ends on the last active card.
                for (int m = 0; m < m_ListActorUI.Count; m++)
                {
                    if (m_ListActorUI[m] == null)
                    {
                        continue;
                    }
                    if (m_ListActorUI[m].m_RootNodeObj == null)
                    {
                        continue;
                    }
                    if (NGUITools.GetActive(m_ListActorUI[m].m_RootNodeObj) == false)
                    {
                        if (nActorID == m_ListActorUI[m].m_n64ActorID)
                        {
                            nIdx = m;
                            break;
                        }
                    }
                    else
                    {
                        nIdx = m;
                        if (nActorID == m_ListActorUI[m].m_n64ActorID)
                        {
                            NGUITools.SetActive(m_ListActorUI[m].m_RootNodeObj, false);
                            break;
                        }
                    }
                }

                // The back card is revealed only once between resets, and only if it is hidden.
                if (m_bShowBackCard == false)
                {
                    if (NGUITools.GetActive(m_ListActorUI[m_ListActorUI.Count - 1].m_RootNodeObj) == false)
                    {
                        m_ListActorUI[m_ListActorUI.Count - 1].SetActive(true);
                    }
                    m_bShowBackCard = true;
                }

                int nStart = nIdx + 1;
                // Each later card moves one slot left. Slot indices outside the four positions are
                // skipped, and with bSkipTween the card jumps there using the faded card's y and
                // z.
                for (int n = nStart; n < m_ListActorUI.Count; n++)
                {
                    if (nIdx < 0 || nIdx >= m_ListUIPosX.Count)
                    {
                        continue;
                    }
                    if(m_ListActorUI[nIdx] == null )
                    {
                        break;
                    }
                    int nNextIdx = n - 1;
                    if (nNextIdx < 0 || nNextIdx >= m_ListUIPosX.Count)
                    {
                        continue;
                    }

                    //Move UI to index = n - 1 Position.
                    if (m_ListActorUI[n] == null)
                    {
                        continue;
                    }
                    if (bSkipTween == true)
                    {
                        m_ListActorUI[n].m_RootTrans.localPosition = new Vector3(m_ListUIPosX[nNextIdx], ActorUIObj.m_RootTrans.localPosition.y, ActorUIObj.m_RootTrans.localPosition.z);
                    }
                    else
                    {
                        TwPosActorUI(m_ListActorUI[n].m_n64ActorID, m_ListUIPosX[nNextIdx]);
                    }
                }

                // The faded card moves to the end so display order keeps matching slot order.
                ActorUIObj GetObj = m_ListActorUI[nIdx];
                m_ListActorUI.RemoveAt(nIdx);
                m_ListActorUI.Add(GetObj);
            };
        // The handler runs right away when skipping, otherwise once when the fade finishes.
        if (bSkipTween == true)
        {
            OnShiftCallback();
        }
        else
        {
            EventDelegate.Add(Tw.onFinished, OnShiftCallback, true);
        }
    }

    /// <summary>
    /// Slides a card horizontally from its current position to fX, keeping y and z.
    /// </summary>
    public void TwPosActorUI(long nActorID, float fX)
    {        
        if (nActorID <= 0)
        {
            return;
        }
        ActorUIObj ActorUIObj = GetActorUIObj(nActorID);
        if (ActorUIObj == null)
        {
            return;
        }
        if (ActorUIObj.m_TwPos == null)
        {
            return;
        }     
        TweenPosition Tw = ActorUIObj.m_TwPos;
        Tw.from = ActorUIObj.m_RootTrans.localPosition;
        Tw.to = new Vector3(fX, ActorUIObj.m_RootTrans.localPosition.y, ActorUIObj.m_RootTrans.localPosition.z);
        Tw.ResetToBeginning();
        Tw.PlayForward();
    }

    /// <summary>
    /// Rebuilds every card from scratch. Cards are sorted back to their creation order, each card's
    /// id, initial position and initial visibility are recorded, then every card is destroyed and
    /// AddActorUIObj is called again, which renumbers m_nInitIndex from 0.
    /// </summary>
    public void ResetActorUI()
    {
        m_bShowBackCard = false;
        if (m_ListActorUI == null)
        {
            return;
        }
        List<long> ListID = new List<long>();
        List<Vector3> ListPos = new List<Vector3>();
        List<bool> ListActive = new List<bool>();

        //Reset Order
        m_ListActorUI.Sort((ActorUIObj x, ActorUIObj y) => 
        {
            return x.m_nInitIndex.CompareTo(y.m_nInitIndex);
        });

        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            ListID.Add(m_ListActorUI[i].m_n64ActorID);
            ListPos.Add(m_ListActorUI[i].m_vInitPos);
            ListActive.Add(m_ListActorUI[i].m_bInitActive);
            ComMethod.SafeDestory(m_ListActorUI[i].m_RootNodeObj);
            m_ListActorUI[i] = null;
        }
        m_ListActorUI.Clear();
        for (int i = 0; i < ListID.Count; i++)
        {
            AddActorUIObj(ListID[i], ListPos[i], ListActive[i]);
        }
    }

    /// <summary>
    /// Adds fPer to the charge bar fill and maps the result onto the tween, with 0.88 treated as
    /// full. For example, 0.44 + 0.22 = 0.66 gives a tween factor of 0.75, and anything at or above
    /// 0.88 gives 1.
    /// </summary>
    public void AddSpFillValue(long n64ActorID, float fPer)
    {
        ActorUIObj ActorUIObj = GetActorUIObj(n64ActorID);
        if (ActorUIObj == null)
        {
            return;
        }
        float fRss = ActorUIObj.m_SpSkillData.m_SpTweenFill.fillAmount + fPer;
        if (fRss >= 0.88f)
        {
            ActorUIObj.m_SpSkillData.m_SpTweenFill.tweenFactor = 1f;
        }
        else
        {
            ActorUIObj.m_SpSkillData.m_SpTweenFill.tweenFactor = fRss / 0.88f;
        }
    }

    /// <summary>
    /// Locking disables the actor, skill and front colliders of every card, so none of them
    /// receives input.
    /// </summary>
    public void LockAllActorUI(bool bLock)
    {
        bool bEnableCol = !bLock;
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_ColliderActor != null)
            {
                m_ListActorUI[i].m_ColliderActor.enabled = bEnableCol;
            }
            if (m_ListActorUI[i].m_ColliderSkill != null)
            {
                m_ListActorUI[i].m_ColliderSkill.enabled = bEnableCol;
            }
            if (m_ListActorUI[i].m_ActorFront != null)
            {
                if (m_ListActorUI[i].m_ActorFront.collider != null)
                {
                    m_ListActorUI[i].m_ActorFront.collider.enabled = bEnableCol;
                }
            }
        }
    }

    /// <summary>
    /// Returns the actor of the first visible card in display order, or 0 when no card is visible.
    /// </summary>
    public long GetFirstActorID()
    {
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            if (m_ListActorUI[i].m_RootNodeObj == null)
            {
                continue;
            }
            if (NGUITools.GetActive(m_ListActorUI[i].m_RootNodeObj) == false)
            {
                continue;
            }
            return m_ListActorUI[i].m_n64ActorID;
        }
        return 0;
    }

    /// <summary>
    /// Scans the cards in display order for the first actor, other than the selected one, that is
    /// alive, has joined the game and has a behaviour and model object. When none qualifies, the
    /// selected id is returned unchanged.
    /// </summary>
    public long GetNextActor()
    {
        long nIdResult = this.selectedActorID;
        for (int i = 0; i < m_ListActorUI.Count; i++)
        {
            if (m_ListActorUI[i] == null)
            {
                continue;
            }
            long nSkipID = m_ListActorUI[i].m_n64ActorID;
            if (nSkipID == nIdResult)
            {
                continue;
            }
            DnmAI.DnmAIStateMachine theAI = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine(nSkipID);
            if (theAI == null)
            {
                continue;
            }
            if (theAI.MyCreature == null)
            {
                continue;
            }
            if (theAI.MyCreature.IsDead() == true)
            {
                continue;
            }
            if (theAI.MyCreature.JoinGame == false)
            {
                continue;
            }
            if (theAI.m_Behaviour == null)
            {
                continue;
            }
            if (theAI.m_ActorObj == null)
            {
                continue;
            }
            return nSkipID;
        }
        return nIdResult;
    }

    /// <summary>
    /// Only enables the tween; its from and to values come from the component as configured.
    /// </summary>
    public void OnTweenYGroupActorUI()
    {
        if (m_TweenY_GroupActor == null)
        {
            return;
        }
        m_TweenY_GroupActor.enabled = true;
    }

    public void OnNotifyUpeateHP( long n64ActorID, float fPer )
    {
    }
    #endregion
}
