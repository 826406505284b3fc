/*
 * Runs one 3D battle actor's presentation and touch input. InitAvatar attaches weapon meshes and
 * builds the animation table. Update turns the actor toward a target or move goal. NGUI click,
 * press and drag handlers select actors and draw a move or attack line, clamped to a viewport
 * rectangle by FixedTouchPoint. DoCommand turns AI commands into tweened movement, attack
 * animations with hit callbacks, casting effects and death. The static m_GetDragOn3D and the
 * PlayCtrller singleton's move fields are shared by every actor during a drag. ClearFx nulls
 * m_FxList, so effect calls do nothing until OnReCreate rebuilds it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DnmAI;
using Galnevia.Common;

public class Actor3DBehaviour : BaseActorBehaviour
{
    /// <summary>
    /// Static and shared by all actors: while true, ModifyHealth turns every health change into
    /// zero, so no actor's HP moves, whether damage or healing.
    /// </summary>
    static public bool INVINCIBLE = false;
    /// <summary>
    /// Viewport rectangle in 0..1 coordinates used while m_3DCamera is active (the phone branch of
    /// CheckInViewPort): left and right x bounds, then down and up y bounds. CalGameSideCrossPt and
    /// FixedTouchPoint build their four edge segments from these four values.
    /// </summary>
    static public float m_VwPhoneL = 0.05f;
    static public float m_VwPhoneR = 0.97f;
    static public float m_VwPhoneD = 0.25f;
    static public float m_VwPhoneU = 0.63f;
    /// <summary>
    /// Viewport depths for the m_3DCamera branch: points clamped to the top edge are converted back
    /// to world space at ms_fPhMaxZ, bottom-edge points at ms_fPhMixZ, and side-edge depths are
    /// clamped between the two.
    /// </summary>
    static public float ms_fPhMaxZ = 132f;
    static public float ms_fPhMixZ = 100f;
    /// <summary>
    /// Same rectangle as the m_VwPhone values but used whenever m_3DCamera is inactive and
    /// m_PadCamera takes over.
    /// </summary>
    static public float m_VwPadL = 0.05f;
    static public float m_VwPadR = 0.95f;
    static public float m_VwPadD = 0.25f;
    static public float m_VwPadU = 0.63f;
    /// <summary>
    /// Top and bottom viewport depths for the m_PadCamera branch, used the same way as ms_fPhMaxZ
    /// and ms_fPhMixZ.
    /// </summary>
    static public float ms_fPadMaxZ = 168f;
    static public float ms_fPadMinZ = 120f;

    /// <summary>
    /// Half of Screen.height, read once when the class is first initialized.
    /// FixHitScreenToWorldPoint uses it to split touches into a lower half and an upper half; for a
    /// 1080-pixel screen the split is at y = 540.
    /// </summary>
    static public float m_fScreenOY = (float)Screen.height * 0.5f;

    /// <summary>
    /// Static and shared by all actors: the actor whose collider the current drag is over.
    /// OnActorDrag sets it and reverts the previous one's highlight, UpdateDrag clears it when the
    /// ray leaves actors, and a press release resets it to null.
    /// </summary>
    static public Actor3DBehaviour m_GetDragOn3D = null;
    /// <summary>
    /// Optional trail created by AddMoveEffect; MoveToPosition shows it while a tween runs and
    /// StopMovement hides it.
    /// </summary>
    protected GameObject moveEffect = null;
    public GameObject m_shadow;
    public GameObject m_WeaponObj;
    /// <summary>
    /// Anchor child named "ShowText" created in Awake; positive HP numbers and Miss text are
    /// parented here, while other numbers go under m_HPBarTrans.
    /// </summary>
    protected Transform m_ShowTextTrans = null;
    [HideInInspector]
    public Transform m_HPBarTrans = null;
    [HideInInspector]
    public GameObject m_HurtTextObj;

    /// <summary>
    /// The clickable model object registered in SetListenEvent; InitAvatar toggles its active
    /// state, and drag highlighting reads its Actor3DUpgradeInfo.
    /// </summary>
    protected GameObject m_Actor;
    protected Transform actorTransform;
    protected AnimationEventListener animationEventListener = null;
    protected Actor3DUpgradeInfo actorUpgradeInfo;

    /// <summary>
    /// When non-null, Update turns this actor toward the target's position each frame; releasing a
    /// press clears it.
    /// </summary>
    protected Actor3DBehaviour currentTarget = null;
    /// <summary>
    /// The collider cast to CapsuleCollider in Awake, or null when the collider is another type;
    /// ModelW, ColliderEnable and CollierH fall back to defaults when it is null.
    /// </summary>
    protected CapsuleCollider m_CapCollider = null;
    /// <summary>
    /// Flips sign on each critical or large number in ShowHPText, so consecutive numbers land on
    /// alternate sides of the actor.
    /// </summary>
    protected int m_nHpTextPos = 0;
    /// <summary>
    /// Callback stored by Assult and fired once by DelayCallBack through Invoke; a second Assult
    /// before it fires replaces it.
    /// </summary>
    protected Action OnCallBack = null;

    public Actor3DAnimationController actorAnimationController;
    /// <summary>
    /// Tracked effect instances keyed by prefab name with ordinal comparison, so there is at most
    /// one instance per exact name; ClearFx sets it to null and OnReCreate recreates it.
    /// </summary>
    protected Dictionary<string, GameObject> m_FxList;
    /// <summary>
    /// Cast-loop effect instances added by ShowFX; duplicates are allowed, and RemoveCastingFx
    /// destroys the whole list at once.
    /// </summary>
    protected List<GameObject> m_ListCastingFx;
    public TimerBar m_LifeBar;
    public GameObject m_HealRangeEffect;

    private DnmAIStateMachine cachedAIStateMachine = null;
    /// <summary>
    /// Looks up DnmAIStateMachine on first use and caches it; while the component is missing the
    /// lookup repeats on every access and null is returned.
    /// </summary>
    public DnmAIStateMachine CachedAIStateMachine
    {
        get
        {
            if (cachedAIStateMachine == null)
            {
                cachedAIStateMachine = GetComponent<DnmAIStateMachine>();
            }

            return cachedAIStateMachine;
        }
    }

    /// <summary>
    /// These accessors return 0 or an empty string when no state machine exists. Throughout this
    /// class a positive ActorID marks an actor the player can drag and select, and a negative one
    /// an actor that a drag can be dropped on to attack.
    /// </summary>
    public long ActorID { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreatureID : 0; } }
    public int ActorGrade { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature.m_Avatar.m_nGrade : 0; } }
    public int ActorWeaponID { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature.m_Avatar.m_nWeaponID : 0; } }
    public int ActorGender { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature.m_Avatar.m_nGender : 0; } }
    public int ActorRoleType { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature.RoleType : 0; } }
    public string ActorModelName { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature.m_Avatar.m_sAtlasName : string.Empty; } }
    /// <summary>
    /// Capsule center copied in Awake; it is added to localPosition to aim the click marker and
    /// projectiles at the body instead of the feet.
    /// </summary>
    public Vector3 CharacterCenterPos { get; set; }

    /// <summary>
    /// Capsule radius, or 5 when the collider is not a capsule.
    /// </summary>
    public float ModelW
    {
        get 
        {
            if (m_CapCollider)
            {
                return m_CapCollider.radius;
            }

            return 5f;
        }
    }

    public Creature.CCreature GetMyCreature { get { return (CachedAIStateMachine) ? CachedAIStateMachine.MyCreature : null; } }
    public Actor3DBehaviour CurTarget
    { set { currentTarget = value; } get { return currentTarget; } }
    /// <summary>
    /// True only while the TweenPosition started by MoveToPosition is still enabled.
    /// </summary>
    public bool IsMoving { get { return tweenPosition != null && tweenPosition.enabled; } }

    /// <summary>
    /// Sets up per-actor helpers; Actor3DAnimationController is added without checking for an
    /// existing one, so each Awake adds a new controller.
    /// </summary>
    public void Awake()
    {
        // Assign and Instantiate here.
        this.animationEventListener = this.GetComponent<AnimationEventListener>();
        this.actorAnimationController = this.CachedGameObject.AddComponent<Actor3DAnimationController>();

        actorUpgradeInfo = GetComponent<Actor3DUpgradeInfo>();

        // Lets Update turn the actor from the first frame.
        m_bUpdateDir = true;

        // A cast with as gives null for any non-capsule collider; the actor still works, with
        // CharacterCenterPos left at zero.
        m_CapCollider = collider as CapsuleCollider;
        if (m_CapCollider != null)
        {
            CharacterCenterPos = m_CapCollider.center;
        }
        else
        { Debug.Log("m_CapCollider == null"); }

        // PerformAttackBehaviour assigns OnHitEvent on this listener, so one is added when the
        // model has none.
        if (this.animationEventListener == null)
        {
            this.animationEventListener = this.CachedGameObject.AddComponent<AnimationEventListener>();
        }


        // Text anchor sits 10 units above the actor at 0.05 scale, so pooled UI labels parented
        // here appear small and above the head.
        GameObject showtextObj = new GameObject("ShowText");
        m_ShowTextTrans = showtextObj.transform;
        m_ShowTextTrans.parent = CachedTransform;
        m_ShowTextTrans.localPosition = new Vector3(0f, 10f, 0f);
        m_ShowTextTrans.localScale = new Vector3(0.05f, 0.05f, 0.05f);

        // The "SH" shadow prefab is added as a child and raised 0.01 units above the actor's
        // origin.
        GameObject preshadow = ResourcesManager.LoadActorComponent("SH");
        m_shadow = NGUITools.AddChild(CachedGameObject, preshadow);
        m_shadow.transform.Translate(new Vector3(0f, 0.01f, 0f));


        // Effect collections are created last; ClearFx can null m_FxList later, and OnReCreate
        // recreates it.
        m_FxList = new Dictionary<string, GameObject>(StringComparer.Ordinal);
        m_ListCastingFx = new List<GameObject>();
    }

    void Start()
    {
    }

    /// <summary>
    /// Recreates only whichever effect collection is missing, for example m_FxList after ClearFx;
    /// an existing collection keeps its contents.
    /// </summary>
    public void OnReCreate()
    {
        if (m_FxList == null)
        {
            m_FxList = new Dictionary<string, GameObject>(StringComparer.Ordinal);
        }
        if (m_ListCastingFx == null)
        {
            m_ListCastingFx = new List<GameObject>();
        }
    }

    /// <summary>
    /// Destroying the actor destroys every tracked effect; PerformDeathBehaviour also calls this
    /// method directly.
    /// </summary>
    private void OnDestroy()
    {
        ClearFx();
    }

    /// <summary>
    /// Destroys each tracked effect instance, then nulls m_FxList so ShowFX, AddFX and
    /// RemoveFX(string) return early until OnReCreate; the casting list is emptied but kept.
    /// </summary>
    public void ClearFx()
    {
        if (m_FxList != null)
        {
            foreach (GameObject fx in m_FxList.Values)
            { UnityEngine.Object.Destroy(fx); }

            m_FxList.Clear();
            m_FxList = null;
        }

        // Drops the cached follow node so the next effect looks it up again.
        if (m_EffectPoint != null)
        {
            m_EffectPoint = null;
        }
        RemoveCastingFx();
    }

    /// <summary>
    /// Instantiates a pooled prefab as a child 0.5 units up and turned -90 degrees about Y, hidden
    /// until MoveToPosition shows it. A null name or missing prefab leaves any earlier trail in
    /// place; a second call adds another child and keeps only the newest in moveEffect.
    /// </summary>
    public void AddMoveEffect(string effectName)
    {
        if (string.IsNullOrEmpty(effectName))
            return;

        GameObject perfab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(effectName);
        if (perfab == null)
            return;

        moveEffect = NGUITools.AddChild(CachedGameObject, perfab);
        moveEffect.transform.Translate(new Vector3(0f, 0.5f, 0f));
        moveEffect.transform.Rotate(new Vector3(0f, -90f, 0f));

        moveEffect.SetActive(false);
    }

    /// <summary>
    /// Resolves the weapon ID for a card: CardItem reads its own WeaponID, others the base one.
    /// Values under 100000 go through ConstDataUtil.HalfToFull against ITEM_DATA before the main
    /// overload runs; a null card does nothing.
    /// </summary>
    public void InitAvatar(BaseCard refCard)
    {
        if (refCard == null) return;
        int full_ID = 0;
        if (refCard is CardItem)
        {
            full_ID = (refCard as CardItem).WeaponID;
        }
        else
        {
            full_ID = refCard.WeaponID;
        }

        if (full_ID < 100000)
        {
            full_ID = ConstDataUtil.HalfToFull(refCard.WeaponID, (int)ConstDataTables.ITEM_DATA);
        }

        InitAvatar(refCard.Rare, refCard.Data.s_MODEL, refCard.Data.n_GENDER, full_ID);
    }

    /// <summary>
    /// Looks up the weapon's model name, hand count and type, optionally attaches the weapon
    /// meshes, then builds the animation table for the model, gender and hand value. m_Actor is
    /// kept active during this work and restored to its earlier state at the end.
    /// </summary>
    public void InitAvatar(int grade, string modelName, int gender, int weaponFullID)
    {
        int nWeaponHand = 0;
        int nWeaponType = 0;
        string weaponModelName = string.Empty;
        ConstDataUtil.GetWeaponAvatarInfo(weaponFullID, ref weaponModelName, ref nWeaponHand, ref nWeaponType);

        var active = NGUITools.GetActive(m_Actor);
        if (!active)
        {
            NGUITools.SetActive(m_Actor, true);
        }
        // 利用BaseActorBehaviour.SetActorGrade() 設定各角色層主角的upgradeInfo
        if (grade > 0)
        {
            SendMessage("SetActorGrade", grade, SendMessageOptions.DontRequireReceiver);
        }

        // No weapon model means the animation table is built with hand value 0.
        if (string.IsNullOrEmpty(weaponModelName))
        {
            actorAnimationController.CreateAnimationTable(modelName, gender, 0);
        }
        else
        {
            // Weapon meshes are attached only to models whose names start with one of these four
            // prefixes; other models still get an animation table that uses nWeaponHand.
            if (modelName.StartsWith("PH") || modelName.StartsWith("MH") || modelName.StartsWith("MM") || modelName.StartsWith("PM"))
            {
                GameObject preWeapon = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(weaponModelName);
                if (preWeapon != null)
                {
                    // The weapon texture name is the model name plus "_" plus the weapon type, so
                    // a weapon model named W with type 3 loads the texture "W_3".
                    Texture2D ObjTexture = Singleton<ObjectPoolManager>.Instance.GetPrefab<Texture2D>(weaponModelName + "_" + nWeaponType);
                    GameObject AttachRoot;
                    // Hand value 8 attaches to the WEAPON-F node and every other value to
                    // WEAPON-R; value 2 also places a second copy on WEAPON-L below.
                    if (nWeaponHand == 8) // single
                    {
                        AttachRoot = Extension.FindInChild(this.gameObject, "WEAPON-F");
                    }
                    else
                    {
                        AttachRoot = Extension.FindInChild(this.gameObject, "WEAPON-R");
                    }
                    if (AttachRoot != null)
                    {
                        // m_WeaponObj keeps only the front or right copy; the left copy is not
                        // stored.
                        m_WeaponObj = NGUITools.AddChild(AttachRoot, preWeapon);
                        UpdateWeapon(m_WeaponObj, ObjTexture, true);

                        if (nWeaponHand == 2) // two
                        {
                            GameObject AttachLeftRoot = Extension.FindInChild(this.gameObject, "WEAPON-L");
                            if (AttachLeftRoot != null)
                            {
                                GameObject LEFTpreWeapon = NGUITools.AddChild(AttachLeftRoot, preWeapon);
                                UpdateWeapon(LEFTpreWeapon, ObjTexture, true);
                            }
                        }
                    }
                }
            }

            actorAnimationController.CreateAnimationTable(modelName, gender, nWeaponHand);
        }

        // 還原主體狀態
        NGUITools.SetActive(m_Actor, active);
    }

    /// <summary>
    /// Makes every MeshRenderer under target share one material and applies the texture to it once.
    /// A null target, null texture or no renderers leaves everything unchanged, including the
    /// light-probe flag.
    /// </summary>
    public void UpdateWeapon(GameObject target, Texture2D texture, bool useLightProbes)
    {
        if (target == null)
            return;
        if (texture == null)
            return;

        MeshRenderer[] meshrender = target.GetComponentsInChildren<MeshRenderer>();
        if (meshrender == null || meshrender.Length <= 0)
            return;

        // Renderer.material gives the first renderer's own material instance; assigning that same
        // instance to all renderers means the single mainTexture assignment below shows on every
        // part.
        Material newMaterial = meshrender[0].material;

        int Cnt = meshrender.Length;
        for (int i = 0; i < Cnt; i++)
        {
            meshrender[i].material = newMaterial;
            meshrender[i].useLightProbes = useLightProbes;
        }

        newMaterial.mainTexture = texture;
    }

    /// <summary>
    /// Toggles all three attach nodes rather than the weapon objects, so anything else parented
    /// under those nodes is shown or hidden too.
    /// </summary>
    public void ShowWeapon(bool bShow)
    {
        GameObject AttachRoot = Extension.FindInChild(this.gameObject, "WEAPON-F");
        if (AttachRoot != null)
        {
            AttachRoot.SetActive(bShow);
        }
        GameObject AttachRoot3 = Extension.FindInChild(this.gameObject, "WEAPON-R");
        if (AttachRoot3 != null)
        {
            AttachRoot3.SetActive(bShow);
        }
        GameObject AttachRoot2 = Extension.FindInChild(this.gameObject, "WEAPON-L");
        if (AttachRoot2 != null)
        {
            AttachRoot2.SetActive(bShow);
        }
    }

    /// <summary>
    /// Stores the model object and subscribes to its NGUI events; handlers are added with +=, so
    /// calling this twice on the same object makes each event run twice.
    /// </summary>
    public void SetListenEvent(GameObject ActorObj)
    {
        m_Actor = ActorObj;
        UIEventListener.Get(ActorObj).onClick += OnActorClick;
        UIEventListener.Get(ActorObj).onPress += OnActorPress;
        UIEventListener.Get(ActorObj).onDrag += OnActorDrag;
    }

    /// <summary>
    /// Overrides the base method with an empty body, so avatar-name changes have no effect on this
    /// actor.
    /// </summary>
    public override void ChangeAvatar(string avatarName)
    {

    }
    /// <summary>
    /// Cached node found by FxFollowNode.nodeName; ShowFX and AddFX reuse it while the requested
    /// node name matches.
    /// </summary>
    protected GameObject m_EffectPoint = null;
    /// <summary>
    /// Assult sets this to false so the charge keeps its facing; Update sets it back once the move
    /// tween stops, and OnActorDrag is ignored while it is false.
    /// </summary>
    public bool m_bUpdateDir = true;

    void Update()
    {
        if (m_bUpdateDir)
        {
            // Turning only happens when there is a target or a running move tween.
            if (currentTarget != null || (tweenPosition != null && tweenPosition.enabled))
            {
                // 時間暫停(Time.timeScale=0)的時候，要處理有 Tweener 的時間縮放。
                if (Time.timeScale >= 1f)
                {
                    // Without a target, currentTargetPosition still holds the destination set by
                    // MoveToPosition.
                    if (currentTarget != null)
                    {
                        currentTargetPosition = currentTarget.CachedTransform.position;
                    }
                    // Squared distance: within 1 unit of the point the facing is left as it is.
                    float fDum1 = (currentTargetPosition - this.CachedTransform.position).sqrMagnitude;
                    if (fDum1 > 1f)
                    {
                        Quaternion rcQuaOld = this.CachedTransform.rotation;
                        Quaternion rcQuaNew = Math3d.LookAtDir(currentTargetPosition, this.CachedTransform.position);
                        // Within 5 units (25 squared), a turn of 135 degrees or more is skipped,
                        // so a nearby point behind the actor does not make it flip;
                        // Quaternion.Angle never exceeds 180, so the band is in effect 135 to 180.
                        // At distance 3 a 170-degree turn is skipped, while at distance 8 it
                        // snaps.
                        if (fDum1 < 5 * 5)
                        {
                            float fAngle = Quaternion.Angle(rcQuaOld, rcQuaNew);
                            if (fAngle >= 135 && fAngle <= 225)
                            { }
                            else
                            {
                                this.CachedTransform.rotation = rcQuaNew;
                            }
                        }
                        else
                        {
                            this.CachedTransform.rotation = rcQuaNew;
                        }
                    }
                }
            }
        }
        else
        {
            // Re-enables turning as soon as the Assult tween is gone or finished.
            if (tweenPosition == null || tweenPosition.enabled == false)
            {
                m_bUpdateDir = true;
            }
        }

        // The life bar is updated every frame with -1 as its argument.
        if (m_LifeBar != null)
        {
            m_LifeBar.Update(-1);
        }
    }

    /// <summary>
    /// Selects this actor: actors without a positive ID are ignored. It moves the shared selection
    /// box under the clicked object 0.3 units up, pops its scale to 10 in 0.1 s, and shows it. It
    /// then notifies the AI module and UI, keeps the life bar visible indefinitely, and makes this
    /// actor the move source.
    /// </summary>
    public void OnActorClick(GameObject actor)
    {
        if (this.ActorID <= 0)
            return;

        Vector3 vSetBoxPos = new Vector3(0f, 0.3f, 0f);
        GameObject boxobj = PlayCtrller.Instance.m_SelectActorObj;
        boxobj.transform.parent = actor.transform;
        boxobj.transform.localPosition = vSetBoxPos;
        boxobj.SendMessage("ParentHasChanged", SendMessageOptions.DontRequireReceiver);
        TweenWidgetScale preWidget = TweenWidgetScale.Begin(boxobj, 0.1f, new Vector3(10f, 10f, 1f));
        preWidget.animationCurve = PlayCtrller.Instance.m_SelAniCurve;
        NGUITools.SetActive(boxobj, true);

        // This comparison and the lookup of the previous actor both read m_n64SelectID before
        // NotifyActorClick runs; only a newly selected actor gets the 1.25 scale pop, and the
        // previously selected one hides its bar.
        if (PlayCtrller.Instance.m_n64SelectID != this.ActorID)
        {
            TweenScale fscaletween = TweenScale.Begin(CachedGameObject, 0.1f, new Vector3(1.25f, 1.25f, 1.25f));
            fscaletween.animationCurve = PlayCtrller.Instance.m_CurveFocusScale;
            m_LifeBar.SetActive(true);

            //焦點反饋通知上個角色（半透紋解除）
            DnmAIStateMachine preState = DnmAIModule.Instance.GetAIMachine(PlayCtrller.Instance.m_n64SelectID);
            if (preState != null)
            {
                preState.m_Behaviour.NotifyFocusToAnother();
            }
        }

        DnmAIModule.Instance.NotifyActorClick(this.ActorID, 0);

        m_LifeBar.m_VisibleMode = VisibleMode.e_Infinity;
        BattleUIController.Instance.ActorSelected(this.ActorID, true);
        PlayCtrller.Instance.m_n64MoveID = this.ActorID;
        DnmAIModule.EnableCollider(true);

        // m_n64SelectID is read again after NotifyActorClick, so the heal range is shown for
        // whichever actor is selected at that point.
        DnmAIStateMachine pStateMachine = DnmAIModule.Instance.GetAIMachine(PlayCtrller.Instance.m_n64SelectID);
        ShowHealRangeEffect(pStateMachine);
    }

    /// <summary>
    /// Shows the heal-range ring only for a HEAL role actor that has a normal skill and when the
    /// "S_P_B_50" prefab exists. The ring is stored on this behaviour but parented under the state
    /// machine's actor object; the ring's size is the area radius divided by the model rate,
    /// truncated to an int, so radius 30 and rate 1.5 give 20.
    /// </summary>
    private void ShowHealRangeEffect(DnmAIStateMachine aiStateMachine)
    {
        if (aiStateMachine == null
            || aiStateMachine.m_ActorObj == null
            || aiStateMachine.MyCreature == null)
        {
            return;
        }

        // 無技能
        if (aiStateMachine.MyCreature.GetNormalSkill() == null)
        {
            return;
        }

        // 非宜醫
        if (aiStateMachine.MyCreature.RoleType != (int)DivinaMProtocol.RoleType.HEAL)
        {
            return;
        }

        GameObject perfab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>("S_P_B_50");
        if (perfab == null)
        {
            return;
        }

        if (m_HealRangeEffect == null)
        {
            int nShowScale = (int)(aiStateMachine.MyCreature.GetNormalSkill().n_EFFECT_AREA_RADIUS / aiStateMachine.MyCreature.m_BaseData.f_MODEL_RATE);
            m_HealRangeEffect = NGUITools.AddChild(aiStateMachine.m_ActorObj, perfab);
            SkillPreviewRenderer previewRenderer = m_HealRangeEffect.AddComponent<SkillPreviewRenderer>();
            // Display time comes from the ADDHP_SHOW variable, 2 when it is not set.
            previewRenderer.Initial(new Vector3(0f, 1f, 0f), nShowScale, ConstDataUtil.GetIVariable("ADDHP_SHOW", 2));
        }
        else
        {
            // 重複點了同個的話，重置時間
            SkillPreviewRenderer previewRenderer = m_HealRangeEffect.GetComponent<SkillPreviewRenderer>();
            if (previewRenderer != null)
            {
                // Clicking again while the ring exists only restarts its timer at 2 seconds, not
                // the ADDHP_SHOW value.
                previewRenderer.ResetTime(2f);
            }
        }
    }

    // 點下3D模型
    public void OnActorPress(GameObject actor, bool isPress)
    {
        // 如果等待過關，不允許任何操作。
        if (!DnmAIModule.Instance.IsEnableRunGameTimer())
        {
            return;
        }

        // Release path: resolves what the finger ended on; a release with no collider under it
        // does nothing further.
        if (!isPress)
        {
            // Stops every coroutine on this behaviour at release.
            StopAllCoroutines();

            Collider clicked = UICamera.lastHit.collider;
            if (clicked != null)
            {
                currentTarget = null;

                // Resends a pending attack command with HitType_NONE; PerformAttackBehaviour then
                // clears the cast-out action and takes its immediate path with no animation.
                if (CachedAIStateMachine != null && CachedAIStateMachine.m_SendAtkCmd != null)
                {
                    CachedAIStateMachine.m_SendAtkCmd.HitType = (int)NormalAttackHitType.HitType_NONE;
                    CachedAIStateMachine.m_Behaviour.DoCmd(CachedAIStateMachine.m_SendAtkCmd);
                }

                GameObject moveObj = PlayCtrller.Instance.m_DragMoveTarget;
                // Commits a plain move if the drag marker is active; MoveToDragPos does nothing
                // when it is hidden.
                MoveToDragPos(moveObj);
                Actor3DBehaviour actorBehaviour = NGUITools.FindInParents<Actor3DBehaviour>(clicked.gameObject);
                if (actorBehaviour != null)
                {
                    // Dropped on an enemy: a real drag makes this actor the attacker, and a tap
                    // without a drag uses the selected actor and moves the target marker onto the
                    // enemy. OnEnemyDrop reads m_n64MoveID, which is reset to 0 afterwards.
                    if (actorBehaviour.ActorID < 0)
                    {
                        DnmAIStateMachine eAI = DnmAIModule.Instance.GetAIMachine(actorBehaviour.ActorID);

                        if (UICamera.currentTouch != null)
                        {
                            if (UICamera.currentTouch.dragStarted == true)
                            {
                                PlayCtrller.Instance.m_n64MoveID = this.ActorID;
                                PlayCtrller.Instance.TweenClickTargetEffect(actorBehaviour.CachedTransform.localPosition + actorBehaviour.CharacterCenterPos);
                            }
                            else
                            {
                                PlayCtrller.Instance.m_n64MoveID = PlayCtrller.Instance.m_n64SelectID;
                                PlayCtrller.Instance.TweenClickTargetEffect(actorBehaviour.CachedTransform.localPosition + actorBehaviour.CharacterCenterPos);
                                PlayCtrller.Instance.m_MoveTargetTrans.localPosition = actorBehaviour.CachedTransform.localPosition;
                            }
                        }
                        OnEnemyDrop(eAI);
                        PlayCtrller.CreateNewMoveObj();
                        PlayCtrller.Instance.m_n64MoveID = 0;
                    }
                    else if (actorBehaviour.ActorID > 0)
                    {
                        GameObject moveObj2 = PlayCtrller.Instance.m_DragMoveTarget;
                        MoveToDragPos(moveObj2);
                        OnRevertSelect(actorBehaviour.gameObject);
                    }
                }
                // The shared drag target and move marker are reset after every release that hits a
                // collider.
                m_GetDragOn3D = null;
                DnmAIModule.Instance.SetActiveMoveObj(false);
            }
        }
        else
        {
            // Press down on a player actor that is not focused asks the battle UI to focus it.
            if (ActorID > 0 && ActorID != BattleUIController.Instance.FocusActorID)
            {
                BattleUIController.Instance.ClickActorModel(ActorID);
            }

            // While dragging over a negative-ID actor and this actor is still tweening, the line
            // end is pinned to the stored target position.
            if ((m_GetDragOn3D != null && m_GetDragOn3D.ActorID < 0 && PlayCtrller.Instance.m_MoveLineRender.enabled == true && IsMoving == true))
            {
                Vector3 vLastPosition = PlayCtrller.Instance.m_MoveTargetTrans.localPosition;
                LineRenderer lr = PlayCtrller.Instance.m_MoveLineRender;
                lr.enabled = true;
                lr.SetPosition(1, vLastPosition);
                PlayCtrller.Instance.m_MoveTargetTrans.localPosition = vLastPosition;
            }

            // Pressing a non-player actor that shows FX_MOBWEAK triggers the BlackGoddess
            // sequence: the weak stack buff is removed, then the effect (RemoveFX also disables
            // the collider for such actors), and the sequence starts. Nothing happens while a
            // sequence is already running or without a state machine.
            if (ActorID <= 0)
            {
                if (CachedAIStateMachine == null)
                {
                    return;
                }

                if (BlackGoddessController.Instance.IsBlacking == true)
                {
                    return;
                }

                string fxShow = "FX_MOBWEAK";
                if (m_FxList != null)
                {
                    if (m_FxList.ContainsKey(fxShow))
                    {
                        if (this.GetMyCreature != null && this.GetMyCreature.m_BuffSet != null)
                        {
                            this.GetMyCreature.m_BuffSet.DelStackBuff((int)STACK_TYPE.eWeak);
                        }
                        RemoveFX(fxShow);
                        BlackGoddessController.Instance.StartBlackGoddess(this);

                        this.ColliderEnable = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only positive IDs may be dragged; subclasses can override this rule.
    /// </summary>
    protected virtual bool IsActorDraggable()
    {
        return ActorID > 0;
    }

    /// <summary>
    /// Runs on every drag frame: a HEAL role actor only disables enemy colliders, while any other
    /// role enables player colliders and disables enemy ones.
    /// </summary>
    protected virtual void DisableActorCollider()
    {
        if (ActorRoleType == (int)DivinaMProtocol.RoleType.HEAL)
        {
            DnmAIModule.EnableCollider(false, (int)ColliderRole.ENEMY);
        }
        else
        {
            DnmAIModule.EnableCollider(true, (int)ColliderRole.PLAYER);
            DnmAIModule.EnableCollider(false, (int)ColliderRole.ENEMY);
        }
    }

    /// <summary>
    /// Turns a screen touch into a ground point when the ray hit something on another layer. It
    /// uses m_3DCamera, or m_PadCamera when the former is inactive, with a different fixed z.
    /// Touches in the lower half keep the camera x at depth 100 and use that fixed z; upper-half
    /// touches take x and z at depth 500. y stays 0.
    /// </summary>
    public static Vector3 FixHitScreenToWorldPoint(Vector2 vTouchPos)
    {
        Vector3 vWorldPos = Vector3.zero;
        float fAddZ = -11f;

        Camera refCamera = DnmAIModule.Instance.m_3DCamera;
        if (!NGUITools.GetActive(refCamera.gameObject))
        {
            refCamera = DnmAIModule.Instance.m_PadCamera;
            fAddZ = -17.95f;
        }

        if (refCamera == null)
            return vWorldPos;

        // A touch exactly at half height counts as the lower half.
        if (vTouchPos.y <= m_fScreenOY)
        {
            vWorldPos.x = refCamera.ScreenToWorldPoint(new Vector3(vTouchPos.x, vTouchPos.y, 100f)).x;
            vWorldPos.z = fAddZ;
        }
        else
        {
            Vector3 vDum = refCamera.ScreenToWorldPoint(new Vector3(vTouchPos.x, vTouchPos.y, 500f));
            vWorldPos.x = vDum.x;
            vWorldPos.z = vDum.z;
        }

        return vWorldPos;
    }
    /// <summary>
    /// Drag handler: ignored during Assult or for non-draggable actors. It takes the ray hit point
    /// and flattens it to y = 0, clamps it into the play rectangle, moves the shared marker and
    /// line there, and then updates highlighting for any actor under the finger.
    /// </summary>
    public void OnActorDrag(GameObject go, Vector2 delta)
    {
        if (m_bUpdateDir == false)
            return;

        if (!IsActorDraggable())
            return;


        if (UICamera.lastHit.collider == null)
            return;
        Vector3 vHitPoint = UICamera.lastHit.point;

        // A hit on another layer's collider is re-projected from the touch position, so dragging
        // over UI or scenery still gives a ground point.
        if (UICamera.lastHit.collider.gameObject.layer != gameObject.layer)
        {
            if (UICamera.currentTouch != null)
            {
                vHitPoint = FixHitScreenToWorldPoint(UICamera.currentTouch.pos);
            }
        }
        vHitPoint.y = 0f;

        Vector3 vTouchPoint = vHitPoint;

        Vector3 vNewBoxPos = vTouchPoint;
        Vector3 vPosFrom = CachedTransform.localPosition;

        // m_PreFixPos keeps the unclamped point, and FixedTouchPoint writes the clamped one into
        // m_AftFixPos.
        DnmAIModule.Instance.m_PreFixPos = vNewBoxPos;
        Vector3 fixed_pos = FixedTouchPoint(new Vector3(vPosFrom.x, 0f, vPosFrom.z), new Vector3(vNewBoxPos.x, 0f, vNewBoxPos.z));
        vNewBoxPos.x = fixed_pos.x;
        vNewBoxPos.z = fixed_pos.z;
        PlayCtrller.Instance.m_n64MoveID = this.ActorID;

        GameObject moveObj = PlayCtrller.Instance.m_DragMoveTarget;
        PlayCtrller.Instance.m_MoveTargetTrans.localPosition = vNewBoxPos;
        NGUITools.SetActive(moveObj, true);

        LineRenderer lr = PlayCtrller.Instance.m_MoveLineRender;
        lr.enabled = true;
        lr.SetPosition(0, vPosFrom);
        lr.SetPosition(1, vNewBoxPos);
        DisableActorCollider();

        // 射線打到的目標是否為3D怪
        if (UICamera.lastHit.collider != null)
        {

            Actor3DBehaviour BoxMoveTemp = UICamera.lastHit.collider.gameObject.GetComponent<Actor3DBehaviour>();
            if (BoxMoveTemp != null)
            {
                // Still over the same actor: the marker and line end snap to that actor's position
                // instead of the finger.
                if (m_GetDragOn3D == BoxMoveTemp)
                {
                    Vector3 vDetectMove = BoxMoveTemp.CachedTransform.localPosition;
                    PlayCtrller.Instance.m_MoveTargetTrans.localPosition = vDetectMove;
                    lr.SetPosition(1, vDetectMove);
                }
                else
                {
                    // Moved onto a new actor: the old one's highlight is reverted, and only an
                    // enemy (negative ID) gets the red line and highlight.
                    if (m_GetDragOn3D != null)
                        OnRevertSelect(m_GetDragOn3D.m_Actor);

                    m_GetDragOn3D = BoxMoveTemp;
                    if (BoxMoveTemp.ActorID < 0)
                        OnActorMoveIn(BoxMoveTemp.m_Actor, BoxMoveTemp.CachedTransform.localPosition + BoxMoveTemp.CharacterCenterPos);
                }
            }
            else
            {
                // The ray hit a collider that is not an actor, so any highlight is cleared.
                if (m_GetDragOn3D != null)
                    OnRevertSelect(m_GetDragOn3D.m_Actor);

                m_GetDragOn3D = null;
            }
        }
    }

    /// <summary>
    /// Highlights an enemy under the drag: HEAL role actors never show it. Otherwise the line
    /// pulses red, the target material turns opaque white and the drag tag is shown at vTo.
    /// </summary>
    private void OnActorMoveIn(GameObject TargetActor, Vector3 vTo)
    {
        if (TargetActor == null)
            return;

        // 若輔助角色不會去攻擊敵方角色
        if (this.ActorRoleType == (int)DivinaMProtocol.RoleType.HEAL)
        {
            return;
        }

        TweenMoveLine(new Color(1f, 0f, 0f, 1f));

        Actor3DUpgradeInfo showcolor = TargetActor.GetComponent<Actor3DUpgradeInfo>();
        if (showcolor != null)
        {
            showcolor.ActorMaterial.color = new Color(1f, 1f, 1f, 1f);
        }

        PlayCtrller.DragOnTag(true, vTo);
    }

    /// <summary>
    /// Same line pulse as OnActorMoveIn but white, without changing any actor's material.
    /// </summary>
    private void OnBoxMoveIn(Vector3 vTo)
    {
        TweenMoveLine(new Color(1f, 1f, 1f, 1f));
        PlayCtrller.DragOnTag(true, vTo);
    }

    /// <summary>
    /// Colors the path, grows the line width scale from 0.7 to 1.9 over 0.5 s, and grows the drag
    /// marker from 5 to 9 over 0.3 s, both on the PlayCtrller curves.
    /// </summary>
    private void TweenMoveLine(Color PathColor)
    {
        PlayCtrller.MovePathColor(PathColor);

        LineRenderer lr = PlayCtrller.Instance.m_MoveLineRender;
        TweenLineScale preLineScale = TweenLineScale.Begin(lr.gameObject, 0.5f, 1.9f);
        preLineScale.animationCurve = PlayCtrller.Instance.m_LineCurve;
        preLineScale.from = 0.7f;
        preLineScale.to = 1.9f;

        GameObject scaleSprite = PlayCtrller.Instance.m_DragMoveTarget;
        TweenWidgetScale preScaleWidget = TweenWidgetScale.Begin(scaleSprite, 0.3f, new Vector3(9f, 9f, 1f));
        preScaleWidget.animationCurve = PlayCtrller.Instance.m_SelAniCurve;
        preScaleWidget.enabled = true;
        preScaleWidget.from = new Vector3(5f, 5f, 1f);
    }

    /// <summary>
    /// Static undo of the hover state: the path goes back to red, the line scale is pinned at 0.7
    /// (from and to are equal), the actor's material returns to NormalColor, and the drag tag is
    /// hidden; a null actor only skips the material step.
    /// </summary>
    public static void OnRevertSelect(GameObject TargetActor)
    {
        PlayCtrller.MovePathColor(new Color(1f, 0f, 0f, 1f));

        LineRenderer lr = PlayCtrller.Instance.m_MoveLineRender;
        TweenLineScale preLineScale = TweenLineScale.Begin(lr.gameObject, 0.1f, 0.7f);
        preLineScale.from = 0.7f;
        preLineScale.to = 0.7f;

        if (TargetActor != null)
        {
            Actor3DUpgradeInfo showcolor = TargetActor.GetComponent<Actor3DUpgradeInfo>();
            if (showcolor != null)
            {
                showcolor.ActorMaterial.color = showcolor.NormalColor;
            }
        }

        PlayCtrller.DragOnTag(false, Vector3.zero);
    }

    /// <summary>
    /// Drops onto an enemy: a dead or not-yet-joined enemy turns the drop into a plain move,
    /// otherwise the AI module gets an attack from m_n64MoveID, which the caller must set first.
    /// </summary>
    private void OnEnemyDrop(DnmAIStateMachine GetAI)
    {
        if (GetAI == null)
            return;

        OnRevertSelect(GetAI.m_ActorObj);
        if (GetAI.MyCreature.IsDead())
        {
            MoveToDragPos(PlayCtrller.Instance.m_DragMoveTarget);
            return;
        }
        else if (!GetAI.MyCreature.JoinGame)
        {
            //待機中人物。
            MoveToDragPos(PlayCtrller.Instance.m_DragMoveTarget);
            return;
        }
        DnmAIModule.Instance.DoAtkEnemy(PlayCtrller.Instance.m_n64MoveID, GetAI.MyCreatureID);
    }

    /// <summary>
    /// Commits a move only when the drag marker is active, then hides it; the order of
    /// CreateNewMoveObj, MoveTo and hiding is kept.
    /// </summary>
    public static void MoveToDragPos(GameObject DragSprite)
    {
        if (!NGUITools.GetActive(DragSprite))
            return;

        PlayCtrller.CreateNewMoveObj();
        DnmAIModule.Instance.MoveTo();
        DnmAIModule.Instance.SetActiveMoveObj(false);
    }

    /// <summary>
    /// Redraws the move line from this actor to the stored destination. It clears the drag target
    /// when the ray is over a non-actor collider, and keeps the line on a moving enemy's current
    /// position while that enemy tweens.
    /// </summary>
    public void UpdateDrag()
    {
        if (!IsActorDraggable())
            return;
        Vector3 vDestination = PlayCtrller.Instance.m_MoveTargetTrans.localPosition;
        Vector3 vPosFrom = CachedTransform.localPosition;
        LineRenderer lr = PlayCtrller.Instance.m_MoveLineRender;
        lr.enabled = true;
        lr.SetPosition(0, vPosFrom);
        lr.SetPosition(1, vDestination);

        // 射線打到的目標是否為3D怪
        if (UICamera.lastHit.collider != null)
        {
            Actor3DBehaviour BoxMoveTemp = UICamera.lastHit.collider.gameObject.GetComponent<Actor3DBehaviour>();
            if (BoxMoveTemp == null)
            {
                if (m_GetDragOn3D != null)
                    OnRevertSelect(m_GetDragOn3D.m_Actor);

                m_GetDragOn3D = null;
            }
        }

        //如果目前的tweening過程中有敵人，則指到Tweening過後的位置
        if (m_GetDragOn3D != null && m_GetDragOn3D.ActorID < 0 && m_GetDragOn3D.IsMoving == true)
        {
            Vector3 vDetectMove = m_GetDragOn3D.CachedTransform.localPosition;
            lr.SetPosition(1, vDetectMove);
            PlayCtrller.Instance.m_MoveTargetTrans.localPosition = vDetectMove;
            PlayCtrller.DragOnTag(true, vDetectMove);
        }
    }

    // 畫面設定固定區域
    public static bool CheckInViewPort(Vector3 vWorldPos)
    {
        Camera refCamera = DnmAIModule.Instance.m_3DCamera;
        bool bActive = true;
        if (!NGUITools.GetActive(refCamera.gameObject))
        {
            refCamera = DnmAIModule.Instance.m_PadCamera;
            bActive = false;

        }
        Vector3 ViewportPoint = refCamera.WorldToViewportPoint(vWorldPos);

        if (bActive) // phone
        {
            if (ViewportPoint.x < m_VwPhoneL)
                return false;
            if (ViewportPoint.x > m_VwPhoneR)
                return false;
            if (ViewportPoint.y < m_VwPhoneD)
                return false;
            if (ViewportPoint.y > m_VwPhoneU)
                return false;
        }
        else // pad
        {
            if (ViewportPoint.x < m_VwPadL)
                return false;
            if (ViewportPoint.x > m_VwPadR)
                return false;
            if (ViewportPoint.y < m_VwPadD)
                return false;
            if (ViewportPoint.y > m_VwPadU)
                return false;
        }


        return true;
    }

    /// <summary>
    /// Clips a drag line from vO to vA against the active rectangle in viewport space. It returns
    /// false when vA is strictly inside or no edge crosses. Otherwise it uses the first crossing
    /// found, top then bottom then left then right, converted back to world space with y set to 0.
    /// </summary>
    public static bool CalGameSideCrossPt(Vector3 vO, Vector3 vA, out Vector3 vNewPt)
    {
        vNewPt = Vector3.zero;
        Camera refCamera = DnmAIModule.Instance.m_3DCamera;

        float fMaxZ = ms_fPhMaxZ;
        float fMixZ = ms_fPhMixZ;
        // Top corners carry the top depth and bottom corners the bottom depth, so crossing points
        // carry a depth between the two.
        Vector3 vPointCam = new Vector3(m_VwPhoneL, m_VwPhoneU, fMaxZ);
        Vector3 vPointLCam = new Vector3(m_VwPhoneR, m_VwPhoneU, fMaxZ);
        Vector3 vPointRCam = new Vector3(m_VwPhoneL, m_VwPhoneD, fMixZ);
        Vector3 vPointRLCam = new Vector3(m_VwPhoneR, m_VwPhoneD, fMixZ);

        if (!NGUITools.GetActive(refCamera.gameObject))
        {
            refCamera = DnmAIModule.Instance.m_PadCamera;
            fMaxZ = ms_fPadMaxZ;
            fMixZ = ms_fPadMinZ;
            vPointCam = new Vector3(m_VwPadL, m_VwPadU, fMaxZ);
            vPointLCam = new Vector3(m_VwPadR, m_VwPadU, fMaxZ);
            vPointRCam = new Vector3(m_VwPadL, m_VwPadD, fMixZ);
            vPointRLCam = new Vector3(m_VwPadR, m_VwPadD, fMixZ);

        }

        vO = refCamera.WorldToViewportPoint(vO);
        vA = refCamera.WorldToViewportPoint(vA);

        if (vA.x > vPointCam.x && vA.x < vPointLCam.x)
        {
            if (vA.y > vPointRCam.y && vA.y < vPointCam.y)
            {
                return false;
            }
        }

        Vector3 vDum = Vector3.zero;
        bool bIntersect = false;

        if (Math3d.AreLineSegmentsCrossing(vO, vA, vPointCam, vPointLCam, out vDum))
        { bIntersect = true; }
        else if (Math3d.AreLineSegmentsCrossing(vO, vA, vPointRCam, vPointRLCam, out vDum))
        { bIntersect = true; }
        else if (Math3d.AreLineSegmentsCrossing(vO, vA, vPointRCam, vPointCam, out vDum))
        { bIntersect = true; }
        else if (Math3d.AreLineSegmentsCrossing(vO, vA, vPointRLCam, vPointLCam, out vDum))
        { bIntersect = true; }

        if (bIntersect)
        {
            vDum = refCamera.ViewportToWorldPoint(vDum);
            vNewPt.x = vDum.x;
            vNewPt.y = 0;
            vNewPt.z = vDum.z;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clamps a drag target vA seen from origin vO into the active viewport rectangle and returns a
    /// world point with y = 0. An inside target is returned as is; an outside one is projected onto
    /// an edge chosen as described below. Every clamped result is also stored in
    /// DnmAIModule.m_AftFixPos.
    /// </summary>
    public static Vector3 FixedTouchPoint(Vector3 vO, Vector3 vA)
    {
        Camera refCamera = DnmAIModule.Instance.m_3DCamera;
        // Corners here have depth 0; the top or bottom depth is applied only after a point is
        // projected onto an edge.
        Vector3 vPointCam = new Vector3(m_VwPhoneL, m_VwPhoneU, 0f);
        Vector3 vPointLCam = new Vector3(m_VwPhoneR, m_VwPhoneU, 0f);
        Vector3 vPointRCam = new Vector3(m_VwPhoneL, m_VwPhoneD, 0f);
        Vector3 vPointRLCam = new Vector3(m_VwPhoneR, m_VwPhoneD, 0f);

        float fMaxZ = ms_fPhMaxZ;
        float fMixZ = ms_fPhMixZ;
        if (!NGUITools.GetActive(refCamera.gameObject))
        {
            refCamera = DnmAIModule.Instance.m_PadCamera;
            vPointCam = new Vector3(m_VwPadL, m_VwPadU, 0f);
            vPointLCam = new Vector3(m_VwPadR, m_VwPadU, 0f);
            vPointRCam = new Vector3(m_VwPadL, m_VwPadD, 0f);
            vPointRLCam = new Vector3(m_VwPadR, m_VwPadD, 0f);
            fMaxZ = ms_fPadMaxZ;
            fMixZ = ms_fPadMinZ;
        }

        vO = refCamera.WorldToViewportPoint(vO);
        vA = refCamera.WorldToViewportPoint(vA);

        Vector3 vCrossPoint = new Vector3(0f, 0f);

        Vector3 vDragFrom = vO;
        Vector3 vDragTo = vA;

        Vector3 vDragDir = new Vector3(vDragTo.x - vDragFrom.x, vDragTo.y - vDragFrom.y, 0f);
        // 目標方向是否為框框內的點
        if (vA.x > vPointCam.x && vA.x < vPointLCam.x)
        {
            if (vA.y > vPointRCam.y && vA.y < vPointCam.y)
            {
                vA = refCamera.ViewportToWorldPoint(vA);
                vA.y = 0f;

                return vA;
            }
        }

        Vector3 vAO = new Vector3(vO.x, vO.y, 0f);
        Vector3 vAA = new Vector3(vA.x, vA.y, 0f);
        //防止拖曳時改變方向。
        if (vO.y >= vPointCam.y)
        {
            if (vA.y > vPointCam.y)
            {
                Vector3 vProject = Math3d.ProjectPointOnLineSegment(vPointCam, vPointLCam, vAA);
                if (vProject != Vector3.zero)
                {
                    vProject.z = fMaxZ;
                    vProject = refCamera.ViewportToWorldPoint(vProject);
                    vProject.y = 0f;
                    DnmAIModule.Instance.m_AftFixPos = new Vector3(vProject.x, vProject.y, vProject.z);
                    return new Vector3(vProject.x, vProject.y, vProject.z);
                }
            }
        }
        else if (vO.y <= vPointRCam.y)
        {
            if (vA.y < vPointRCam.y)
            {
                Vector3 vProject = Math3d.ProjectPointOnLineSegment(vPointRCam, vPointRLCam, vAA);
                if (vProject != Vector3.zero)
                {
                    vProject.z = fMixZ;
                    vProject = refCamera.ViewportToWorldPoint(vProject);
                    vProject.y = 0f;
                    DnmAIModule.Instance.m_AftFixPos = new Vector3(vProject.x, vProject.y, vProject.z);
                    return new Vector3(vProject.x, vProject.y, vProject.z);
                }
            }
        }

        // Same rule for the left and right edges: x is pinned to the edge and depth is the
        // target's own, clamped between the bottom and top values. For example, on the phone
        // bounds a depth of 150 becomes 132 and 90 becomes 100.
        if (vO.x <= vPointCam.x)
        {
            if (vA.x < vPointCam.x)
            {
                Vector3 vProject = Math3d.ProjectPointOnLineSegment(vPointRCam, vPointCam, vAA);
                if (vProject != Vector3.zero)
                {
                    float fFixZ = vA.z;
                    if (fFixZ > fMaxZ)
                        fFixZ = fMaxZ;
                    else if (fFixZ < fMixZ)
                        fFixZ = fMixZ;

                    vProject.x = vPointRCam.x;
                    vProject.z = fFixZ;
                    vProject = refCamera.ViewportToWorldPoint(vProject);
                    vProject.y = 0f;
                    DnmAIModule.Instance.m_AftFixPos = new Vector3(vProject.x, vProject.y, vProject.z);
                    return new Vector3(vProject.x, vProject.y, vProject.z);
                }
            }
        }
        else if (vO.x >= vPointLCam.x)
        {
            if (vA.x > vPointLCam.x)
            {
                Vector3 vProject = Math3d.ProjectPointOnLineSegment(vPointRLCam, vPointLCam, vAA);
                if (vProject != Vector3.zero)
                {
                    float fFixZ = vA.z;
                    if (fFixZ > fMaxZ)
                        fFixZ = fMaxZ;
                    else if (fFixZ < fMixZ)
                        fFixZ = fMixZ;

                    vProject.x = vPointRLCam.x;
                    vProject.z = fFixZ;
                    vProject = refCamera.ViewportToWorldPoint(vProject);
                    vProject.y = 0f;
                    DnmAIModule.Instance.m_AftFixPos = new Vector3(vProject.x, vProject.y, vProject.z);
                    return new Vector3(vProject.x, vProject.y, vProject.z);
                }
            }
        }


        // Otherwise every edge the drag line crosses gives a candidate: the target projected onto
        // that edge, with depth set as above.
        List<Vector3> vPtS = new List<Vector3>();
        bool bIntersect1 = Math3d.AreLineSegmentsCrossing(vAO, vAA, vPointCam, vPointLCam, out vCrossPoint);
        if (bIntersect1)
        {
            Vector3 vProject1 = Math3d.ProjectPointOnLineSegment(vPointCam, vPointLCam, vAA);
            if (vProject1 != Vector3.zero)
            {
                vProject1.z = fMaxZ;
                vProject1 = refCamera.ViewportToWorldPoint(vProject1);
                vProject1.y = 0f;
                vPtS.Add(new Vector3(vProject1.x, vProject1.y, vProject1.z));
            }
        }

        bool bIntersect2 = Math3d.AreLineSegmentsCrossing(vAO, vAA, vPointRCam, vPointRLCam, out vCrossPoint);
        if (bIntersect2)
        {
            Vector3 vProject2 = Math3d.ProjectPointOnLineSegment(vPointRCam, vPointRLCam, vAA);
            if (vProject2 != Vector3.zero)
            {
                vProject2.z = fMixZ;
                vProject2 = refCamera.ViewportToWorldPoint(vProject2);
                vProject2.y = 0f;
                vPtS.Add(new Vector3(vProject2.x, vProject2.y, vProject2.z));
            }
        }

        bool bIntersect3 = Math3d.AreLineSegmentsCrossing(vAO, vAA, vPointRCam, vPointCam, out vCrossPoint);
        if (bIntersect3)
        {
            Vector3 vProject3 = Math3d.ProjectPointOnLineSegment(vPointRCam, vPointCam, vAA);
            if (vProject3 != Vector3.zero)
            {
                float fFixZ = vA.z;
                if (fFixZ > fMaxZ)
                    fFixZ = fMaxZ;
                else if (fFixZ < fMixZ)
                    fFixZ = fMixZ;

                vProject3.x = vPointCam.x;
                vProject3.z = fFixZ;
                vProject3 = refCamera.ViewportToWorldPoint(vProject3);
                vProject3.y = 0f;
                vPtS.Add(new Vector3(vProject3.x, vProject3.y, vProject3.z));
            }
        }

        bool bIntersect4 = Math3d.AreLineSegmentsCrossing(vAO, vAA, vPointRLCam, vPointLCam, out vCrossPoint);
        if (bIntersect4)
        {
            Vector3 vProject4 = Math3d.ProjectPointOnLineSegment(vPointRLCam, vPointLCam, vAA);
            if (vProject4 != Vector3.zero)
            {
                float fFixZ = vA.z;
                if (fFixZ > fMaxZ)
                    fFixZ = fMaxZ;
                else if (fFixZ < fMixZ)
                    fFixZ = fMixZ;

                vProject4.x = vPointRLCam.x;
                vProject4.z = fFixZ;
                vProject4 = refCamera.ViewportToWorldPoint(vProject4);
                vProject4.y = 0f;
                vPtS.Add(new Vector3(vProject4.x, vProject4.y, vProject4.z));
            }
        }

        // The candidate nearest (by squared distance) to the unclamped target in world space wins.
        // For example, a drag from (0.5, 0.4) to (0.5, 0.8) only crosses the top edge, giving its
        // point at (0.5, 0.63) and depth ms_fPhMaxZ.
        if (vPtS.Count > 0)
        {
            Vector3 vMin = new Vector3();
            float fLengt = 0f;
            Vector3 vDragToWorld = refCamera.ViewportToWorldPoint(vDragTo);
            vDragToWorld.y = 0f;
            for (int i = 0; i < vPtS.Count; i++)
            {
                Vector3 vDum = vPtS[i];
                Vector3 vLen = vDum - vDragToWorld;
                float fLenT = vLen.sqrMagnitude;

                if (i == 0)
                {
                    fLengt = fLenT;
                    vMin = vDum;
                }
                else
                {
                    if (fLenT < fLengt)
                    {
                        fLengt = fLenT;
                        vMin = vDum;
                    }
                }
            }

            DnmAIModule.Instance.m_AftFixPos = new Vector3(vMin.x, vMin.y, vMin.z);
            return vMin;
        }

        // No edge qualified: the target keeps its screen position and only its depth is clamped
        // into range.
        if (vDragTo.z > fMaxZ)
            vDragTo.z = fMaxZ;
        else if (vDragTo.z < fMixZ)
            vDragTo.z = fMixZ;
        vDragTo = refCamera.ViewportToWorldPoint(vDragTo);
        vDragTo.y = 0f;

        DnmAIModule.Instance.m_AftFixPos = new Vector3(vDragTo.x, vDragTo.y, vDragTo.z);
        return vDragTo;
    }

    /// <summary>
    /// Runs one AI command. Any casting loop effects are removed first whenever the creature has a
    /// prepared skill; after that each command type decides its own animation and movement.
    /// </summary>
    public void DoCommand(ActorAICommand command)
    {
        if (CachedAIStateMachine != null && GetMyCreature != null)
        {
            SKILL_DATA prepareSkill = GetMyCreature.PrepareSkill;
            if (prepareSkill != null)
            {
                CachedAIStateMachine.m_Behaviour.RemoveCastingFx();
            }
        }

        switch (command.commandType)
        {
            case ActorCommandType.Move:
                {
                    ActorMoveCommand moveCmd = command as ActorMoveCommand;
                    // In teach mode a move whose target fails CheckTeachMoveTo becomes an idle
                    // stop; the Vector2's y is used as world z.
                    if (PlayCtrller.m_bTeachMode && !PlayCtrller.CheckTeachMoveTo(new Vector3(moveCmd.targetPosition.x, 0f, moveCmd.targetPosition.y)))
                    {
                        StopMovement(ActorAnimation.RDY);
                    }
                    else
                    {
                        MoveToPosition(moveCmd.targetPosition, moveCmd.m_fMoveSec, ActorAnimation.NONE);
                    }
                }
                break;
            case ActorCommandType.Idle:
                StopMovement(ActorAnimation.RDY);
                break;
            // The WIN action falls back to ATK when the model lacks it. ClearFx nulls m_FxList, so
            // later effect calls do nothing until OnReCreate, and the actor is turned to face -Z.
            case ActorCommandType.Win:
                {
                    ActorAnimation winAct = ActorAnimation.WIN;
                    if (actorAnimationController != null)
                    {
                        if (!actorAnimationController.IsActExist(ActorAnimation.WIN))
                        {
                            winAct = ActorAnimation.ATK;
                        }
                    }
                    ClearFx();
                    StopMovement(winAct);
                    if (CachedTransform != null)
                    {
                        CachedTransform.localRotation = Math3d.LookAtDir(new Vector3(0f, 0f, -1f), Vector3.zero);
                    }
                }
                break;
            // Normal and cut-in attacks stop movement first; Buff goes straight to
            // PerformAttackBehaviour and leaves any move running.
            case ActorCommandType.NormalAttack:
            case ActorCommandType.CutInSkill:
                {
                    StopMovement(ActorAnimation.RDY);
                    ActorAtkCommand atkCmd = command as ActorAtkCommand;
                    PerformAttackBehaviour(atkCmd);
                }
                break;
            case ActorCommandType.Buff:
                {
                    ActorAtkCommand buffCmd = command as ActorAtkCommand;
                    PerformAttackBehaviour(buffCmd);
                }
                break;
            case ActorCommandType.Dead:
                {
                    ActorDeadCommand deadCmd = command as ActorDeadCommand;
                    // The finish callback runs before the death behaviour.
                    if (command.OnFinish != null)
                    {
                        command.OnFinish();
                    }
                    PerformDeathBehaviour(deadCmd);
                }
                break;
            case ActorCommandType.Stop:
                StopMovement(ActorAnimation.RDY);
                break;
            case ActorCommandType.Dizzy:
                StopMovement(ActorAnimation.DZY);
                break;
            case ActorCommandType.Teleport:
                {
                    StopMovement(ActorAnimation.RDY);
                    TeleportCommand teleportCmd = command as TeleportCommand;
                    Teleport(teleportCmd.m_vPos);
                }
                break;
            // Charges via Assult and, when skill data is present, plays a cast-out effect:
            // "S_B_WP_3" at scale 1 by default, or the PERFORMANCE row's s_CASTOUT_FX and its
            // positive f_CASTOUT_SCALING.
            case ActorCommandType.Assult:
                {
                    AssultCommand assultCmd = command as AssultCommand;
                    Assult(assultCmd.targetPosition, assultCmd.m_fMoveSec, assultCmd.OnFinish);
                    if (assultCmd.m_SkillData != null)
                    {
                        float fScale = 1f;
                        string fxName = "S_B_WP_3";
                        PERFORMANCE performance = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(assultCmd.m_nFX);
                        if (performance != null && !string.IsNullOrEmpty(performance.s_CASTOUT_FX))
                        {
                            fxName = performance.s_CASTOUT_FX;
                            if (performance.f_CASTOUT_SCALING > 0f)
                            {
                                fScale = performance.f_CASTOUT_SCALING;
                            }
                        }
                        GameObject fxPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(fxName);
                        ShowFX(fxPrefab, FxType.FxCastOut, fScale, false);
                    }
                }
                break;
            // Casting plays CST, a cast loop effect scaled by the actor's x scale (tracked in
            // m_ListCastingFx), and the skill preview.
            case ActorCommandType.Casting:
                {
                    StopMovement(ActorAnimation.RDY);
                    ActorCastingCommand castingCmd = command as ActorCastingCommand;
                    actorAnimationController.PlayAnimation(ActorAnimation.CST);
                    PlayFx(castingCmd.FX, FxType.FxCastLoop, CachedTransform.localScale.x);
                    PlaySkillPreviewFX(castingCmd.PreviewData);
                }
                break;
            // Tutorial range tip: builds a temporary SKILL_DATA with a 99999-second casting time
            // so the preview stays up, area type 1, and the given radius and center.
            case ActorCommandType.TipRangeForTeach:
                {
                    TipRangeCommand tipCmd = command as TipRangeCommand;
                    if (tipCmd.m_bShow)
                    {
                        SkillPreviewRenderer.InitialInput previewInput = new SkillPreviewRenderer.InitialInput();
                        previewInput.SkillData = new SKILL_DATA();
                        previewInput.SkillData.f_TIME_CASTING = 99999f;
                        previewInput.SkillData.n_FX = tipCmd.m_nFullFxID;
                        previewInput.SkillData.n_EFFECT_AREA_TYPE = 1;
                        previewInput.IsPlay = true;
                        previewInput.Radius = tipCmd.m_fRadius;
                        previewInput.Center = tipCmd.m_vPos;
                        PlaySkillPreviewFX(previewInput);
                    }
                    else
                    {
                        // Hiding destroys the first SkillPreviewRenderer found under the shared
                        // effect root, whichever actor created it.
                        GameObject effectRoot = NcEffectBehaviour.GetRootInstanceEffect();
                        if (effectRoot != null)
                        {
                            SkillPreviewRenderer preview = effectRoot.GetComponentInChildren<SkillPreviewRenderer>();
                            if (preview != null)
                            {
                                preview.ForceDestroy();
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Starts a linear tween toward targetPos (x, and y as world z) in local space. It skips when
    /// there is no creature, no speed, or when a non-negative ID actor moves while the game timer
    /// is off with no run seconds left; a dizzy creature plays DZY instead.
    /// </summary>
    public void MoveToPosition(Vector2 targetPos, float fMoveSec = 0f, ActorAnimation Act = ActorAnimation.NONE)
    {
        if (CachedAIStateMachine == null)
            return;
        if (CachedAIStateMachine.MyCreature == null)
            return;
        if (CachedAIStateMachine.MyCreatureID >= 0 && !DnmAIModule.Instance.IsEnableRunGameTimer() && DnmAIModule.Instance.m_fRunGameSec <= 0f)
            return;

        if (CachedAIStateMachine.MyCreature.IsDizzy())
        {
            StopMovement(ActorAnimation.DZY);
            return;
        }

        if (moveSpeed <= 0f)
            return;

        Vector3 vTarget = new Vector3(targetPos.x, 0f, targetPos.y);
        // The same destination while a tween runs is not restarted; only turning is re-enabled.
        if (tweenPosition != null && tweenPosition.enabled && vTarget == currentTargetPosition)
        {
            m_bUpdateDir = true;
            return;
        }

        currentTargetPosition = vTarget;
        Vector3 vFrom = CachedTransform.localPosition;
        Vector3 vDelta = new Vector3(vTarget.x - vFrom.x, 0f, vTarget.z - vFrom.z);
        // Duration uses the larger per-axis time rather than straight-line distance: dx 6, dz 8 at
        // speed 4 gives max(1.5, 2) = 2 s. A positive fMoveSec overrides it.
        float fSecX = Mathf.Abs(vDelta.x / moveSpeed);
        float fSecZ = Mathf.Abs(vDelta.z / moveSpeed);
        float fSec = Mathf.Max(fSecX, fSecZ);
        if (fMoveSec > 0f)
        {
            fSec = fMoveSec;
        }

        // Moves of 0.1 s or less are not tweened at all; the actor stays put, and RDY plays when
        // no action was given.
        if (fSec > 0.1f)
        {
            tweenPosition = UITweener.Begin<TweenPosition>(CachedGameObject, fSec);
            tweenPosition.ignoreTimeScale = false;
            // The tween starts from its current value and ends at that value plus the offset, with
            // y forced to 0; it follows Time.timeScale, and OnMoveFinish is added as a one-shot
            // finish callback.
            tweenPosition.from = tweenPosition.value;
            tweenPosition.method = UITweener.Method.Linear;
            EventDelegate.Add(tweenPosition.onFinished, OnMoveFinish, true);
            float fToX = tweenPosition.value.x + vDelta.x;
            float fToZ = tweenPosition.value.z + vDelta.z;
            tweenPosition.to = new Vector3(fToX, 0f, fToZ);

            if (Act == ActorAnimation.NONE)
            {
                actorAnimationController.PlayAnimation(ActorAnimation.RUN);
            }
            else
            {
                actorAnimationController.PlayAnimation(Act);
            }
            if (moveEffect != null)
            {
                moveEffect.SetActive(true);
            }
        }
        else
        {
            if (Act == ActorAnimation.NONE)
            {
                actorAnimationController.PlayAnimation(ActorAnimation.RDY);
            }
            if (moveEffect != null)
            {
                moveEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Halts the move tween where it is, re-enables turning, hides the trail and plays the given
    /// action.
    /// </summary>
    protected void StopMovement(ActorAnimation eAct = ActorAnimation.RDY)
    {
        m_bUpdateDir = true;
        actorAnimationController.PlayAnimation(eAct);
        if (moveEffect != null)
        {
            moveEffect.SetActive(false);
        }
        if (tweenPosition != null)
        {
            tweenPosition.enabled = false;
        }
    }

    /// <summary>
    /// Clears the finish list before stopping so later tweens on this component do not call it
    /// again.
    /// </summary>
    public void OnMoveFinish()
    {
        tweenPosition.onFinished.Clear();
        StopMovement(ActorAnimation.RDY);
    }

    /// <summary>
    /// Sets the position directly; DoCommand stops any move tween before calling it.
    /// </summary>
    public void Teleport(Vector3 vToPos)
    {
        CachedTransform.localPosition = vToPos;
    }

    /// <summary>
    /// Charge move: turning stays off until the tween ends, and RUN0 plays. OnFinish runs 0.1 s
    /// before the move time, so 0.6 s gives 0.5 s.
    /// </summary>
    public void Assult(Vector2 vPosTo, float fMoveSec, Action OnFinish)
    {
        m_bUpdateDir = false;
        MoveToPosition(vPosTo, fMoveSec, ActorAnimation.RUN0);
        if (OnFinish != null)
        {
            OnCallBack = OnFinish;
            Invoke("DelayCallBack", fMoveSec - 0.1f);
        }
    }

    /// <summary>
    /// Runs the stored Assult callback once and clears it, so a repeat Invoke does nothing.
    /// </summary>
    public void DelayCallBack()
    {
        if (OnCallBack != null)
        {
            OnCallBack();
            OnCallBack = null;
        }
    }

    /// <summary>
    /// Plays an attack or buff from its PERFORMANCE row, returning false for a null command or
    /// missing row. Without a usable cast-out animation everything resolves at once. Otherwise the
    /// animation plays and damage waits for OnHitEvent from animation events, with projectiles when
    /// the row has one.
    /// </summary>
    private bool PerformAttackBehaviour(ActorAtkCommand command)
    {
        if (command == null)
            return false;

        PERFORMANCE performance = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(command.FX);
        if (performance == null)
            return false;

        float fCastOutScale = 1f;
        if (performance.f_CASTOUT_SCALING > 0f)
        {
            fCastOutScale = performance.f_CASTOUT_SCALING;
        }

        string castOutAct = performance.s_CASTOUT;
        // A command resent with HitType_NONE loses its cast-out action, which forces the immediate
        // path below.
        if (command.HitType == (int)NormalAttackHitType.HitType_NONE)
        {
            castOutAct = string.Empty;
        }

        AttackPerformanceInfo performanceInfo = new AttackPerformanceInfo(command, performance);

        bool bSkipAnimation = string.IsNullOrEmpty(castOutAct);
        if (!bSkipAnimation)
        {
            // Enum.Parse throws ArgumentException when s_CASTOUT is not an ActorAnimation name.
            ActorAnimation castOutAnim = (ActorAnimation)Enum.Parse(typeof(ActorAnimation), castOutAct);
            if (actorAnimationController == null)
            {
                bSkipAnimation = true;
            }
            else if (actorAnimationController.IsPlayIng(castOutAnim))
            {
                bSkipAnimation = true;
            }
        }

        if (bSkipAnimation)
        {
            ShowFX(performanceInfo.castOutFx, FxType.FxCastOut, fCastOutScale, false);
            if (performanceInfo.castOutClip != null)
            {
                DNMTools.PlaySound(performanceInfo.castOutClip);
            }

            bool bCoolDown = false;
            // Immediate path: a target with nCritical 3 gets the continuous effect and one hit,
            // since HitType 11 means HitType % 10 = 1. nCritical 4 removes that effect from the
            // target; other values do nothing here.
            foreach (stNormalAtkInfo atkInfo in command.TargetList)
            {
                DnmAIStateMachine targetMachine = DnmAIModule.Instance.GetAIMachine(atkInfo.TargetID);
                if (targetMachine == null)
                    continue;
                if (atkInfo.nCritical == 3)
                {
                    float fScale = 1f;
                    if (performanceInfo.m_fCountinuousScale > 0f)
                    {
                        fScale = performanceInfo.m_fCountinuousScale;
                    }
                    targetMachine.m_Behaviour.AddFX(performanceInfo.continuousFx, fScale);
                    command.HitType = 11;
                    command.HitIdx = 0;
                    HitTarget(performanceInfo, atkInfo, targetMachine, command);
                    bCoolDown = true;
                }
                else if (atkInfo.nCritical == 4)
                {
                    targetMachine.m_Behaviour.RemoveFX(performance.s_CONTINUOUS);
                }
            }

            // Cooldown starts on this path only if at least one target got a continuous hit.
            if (bCoolDown)
            {
                DnmFightModule.DoCoolDown(ActorID, command.SkillData.n_COOLDOWN);
            }

            // An empty target list marks the command done and reports it to the state machine.
            if (command.TargetList.Count <= 0)
            {
                command.Done = true;
                if (CachedAIStateMachine != null)
                {
                    CachedAIStateMachine.OnSkillFinish(command);
                    CachedAIStateMachine.m_SendAtkCmd = null;
                }
            }

            if (command.OnFinish != null)
            {
                command.OnFinish();
            }
            CachedAIStateMachine.m_SendAtkCmd = null;
            return true;
        }

        // First target marked 4 on the animated path: this actor's own continuous effect is
        // removed and the command finishes without an animation.
        if (command.TargetList.Count > 0 && command.TargetList[0].nCritical == 4)
        {
            RemoveFX(performance.s_CONTINUOUS);
            if (command.OnFinish != null)
            {
                command.OnFinish();
            }
            return true;
        }

        bool bNoCastOutFx = false;
        bool bCritical = false;
        if (command != null && command.SkillData != null)
        {
            bCritical = command.Critical;
            // Targeting type 4 plays only the cast-out action, with no cast-out effect.
            if (command.SkillData.n_TARGETING == 4)
            {
                bNoCastOutFx = true;
            }
        }

        if (bNoCastOutFx)
        {
            actorAnimationController.PlayAnimation((ActorAnimation)Enum.Parse(typeof(ActorAnimation), performance.s_CASTOUT));
        }
        else
        {
            ShowFX(performanceInfo.castOutFx, FxType.FxCastOut, fCastOutScale, false);
            ActorAnimation castOutAnimation = (ActorAnimation)Enum.Parse(typeof(ActorAnimation), performance.s_CASTOUT);
            // A critical hit swaps only the plain ATK action for CRI.
            if (bCritical && castOutAnimation == ActorAnimation.ATK)
            {
                actorAnimationController.PlayAnimation(ActorAnimation.CRI);
            }
            else
            {
                actorAnimationController.PlayAnimation(castOutAnimation);
            }
        }

        if (performanceInfo.castOutClip != null)
        {
            DNMTools.PlaySound(performanceInfo.castOutClip);
        }

        // On the animated path cooldown starts when the cast-out begins, not on hit.
        DnmFightModule.DoCoolDown(ActorID, command.SkillData.n_COOLDOWN);

        // For the focused actor, a row that names a cast-out effect whose prefab failed to load
        // posts a message to the on-screen log label.
        if (ActorID == BattleUIController.Instance.FocusActorID && performanceInfo.castOutFx == null && !string.IsNullOrEmpty(performanceInfo.m_ConstData.s_CASTOUT_FX))
        {
            DnmAIModule.Instance.m_LabelLog.text = "沒有放出特效";
            DnmAIModule.Instance.m_LabelLog.gameObject.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
            DnmAIModule.Instance.m_LabelLog.gameObject.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
        }

        // Replaces any earlier handler, so only the latest attack reacts to hit events; finished
        // commands ignore them.
        animationEventListener.OnHitEvent = (int hitType) =>
        {
            if (command == null)
                return;
            if (command.Done)
                return;

            // Values of 10 or more set up the hit count: the tens digit must equal n_HIT and the
            // units digit is the number of hits. With n_HIT 2, event 23 sets three hits and resets
            // HitIdx; smaller values that equal n_HIT deliver the hits.
            if (hitType >= 10)
            {
                if (hitType / 10 == performance.n_HIT)
                {
                    performanceInfo.numberOfHit = hitType % 10;
                    command.HitIdx = 0;
                    command.HitType = hitType;
                }
                return;
            }

            if (hitType != performance.n_HIT)
                return;

            foreach (stNormalAtkInfo targetInfo in command.TargetList)
            {
                stNormalAtkInfo attackInfo = targetInfo;
                DnmAIStateMachine targetMachine = DnmAIModule.Instance.GetAIMachine(attackInfo.TargetID);
                if (targetMachine == null)
                    continue;

                // Each target is faced before its hit unless an Assult has turning off.
                if (m_bUpdateDir)
                {
                    AIStateBaseFindTarget.SetFaceDir(ActorID, attackInfo.TargetID);
                }

                // Projectile travel time is distance over n_PROJECTILE_SPEED, so 30 units at speed
                // 60 take 0.5 s. The prefab index is n_PROJECTILE_PATH - 1, and the projectile is
                // moved under this actor's parent so it does not follow the attacker.
                if (performanceInfo.projectileFx != null)
                {
                    int nSpeed = performance.n_PROJECTILE_SPEED;
                    Vector3 vDistance = targetMachine.m_Behaviour.CachedTransform.position - CachedTransform.position;
                    float fDuration = Mathf.Abs(vDistance.magnitude / nSpeed);
                    GameObject projectile = NGUITools.AddChild(CachedGameObject, Singleton<ProjectileManager>.Instance.projectilePrefabs[performance.n_PROJECTILE_PATH - 1]);
                    projectile.SendMessage("SetTargetTransform", targetMachine.m_Behaviour.CachedTransform, SendMessageOptions.DontRequireReceiver);
                    GameObject projectileFxObj = NGUITools.AddChild(projectile, performanceInfo.projectileFx);
                    projectileFxObj.transform.localScale = performanceInfo.projectileFx.transform.localScale;
                    Transform projectileTrans = projectile.transform;
                    projectileTrans.parent = CachedTransform.parent;
                    Extension.LookAtTargetYOnly(projectileTrans, targetMachine.m_Behaviour.CachedTransform.localPosition);
                    Vector3 vStartPos = projectileTrans.localPosition;

                    // Destroys the projectile first, then applies the hit only if this attacker
                    // still exists and is active, since the callback can run after the attacker
                    // was destroyed.
                    EventDelegate.Callback onReachTarget = () =>
                    {
                        UnityEngine.Object.Destroy(projectile);
                        if (this == null)
                        {
                            Debug.Log("Catch-----------------onReachTarget() this == null");
                            return;
                        }
                        if (gameObject == null)
                        {
                            Debug.Log("Catch-----------------onReachTarget() gameobject == null");
                            return;
                        }
                        if (!NGUITools.GetActive(gameObject))
                        {
                            Debug.Log("Catch-----------------onReachTarget() NGUITools.GetActive(gameObject) == false");
                            return;
                        }
                        if (targetMachine == null)
                        {
                            Debug.Log("Catch-----------------onReachTarget() targetMachine == null");
                            return;
                        }
                        HitTarget(performanceInfo, attackInfo, targetMachine, command);
                    };

                    // Path 2 arcs the shot: separate x and z tweens run toward the target while y
                    // rises 3 units, and the hit fires when the y tween ends. Other paths use one
                    // TweenPosition.
                    if (performance.n_PROJECTILE_PATH == 2)
                    {
                        TweenX tweenX = projectile.GetComponent<TweenX>();
                        tweenX.from = vStartPos.x + CharacterCenterPos.x;
                        tweenX.to = targetMachine.m_Behaviour.CachedTransform.localPosition.x + targetMachine.m_Behaviour.CharacterCenterPos.x;
                        tweenX.duration = fDuration;
                        tweenX.ignoreTimeScale = false;

                        TweenZ tweenZ = projectile.GetComponent<TweenZ>();
                        tweenZ.from = vStartPos.z + CharacterCenterPos.z;
                        tweenZ.to = targetMachine.m_Behaviour.CachedTransform.localPosition.z + targetMachine.m_Behaviour.CharacterCenterPos.z;
                        tweenZ.duration = fDuration;
                        tweenZ.ignoreTimeScale = false;

                        TweenY tweenY = projectile.GetComponent<TweenY>();
                        tweenY.from = vStartPos.y + CharacterCenterPos.y;
                        tweenY.to = tweenY.from + 3f;
                        tweenY.duration = fDuration;
                        tweenY.ignoreTimeScale = false;
                        EventDelegate.Add(tweenY.onFinished, onReachTarget, true);
                    }
                    else
                    {
                        TweenPosition tweenPos = projectile.GetComponent<TweenPosition>();
                        tweenPos.from = vStartPos + CharacterCenterPos;
                        tweenPos.to = targetMachine.m_Behaviour.CachedTransform.localPosition + targetMachine.m_Behaviour.CharacterCenterPos;
                        tweenPos.duration = fDuration;
                        tweenPos.ignoreTimeScale = false;
                        EventDelegate.Add(tweenPos.onFinished, onReachTarget, true);
                    }
                }
                else
                {
                    HitTarget(performanceInfo, attackInfo, targetMachine, command);
                }
            }
        };

        // When the animation ends, the command's finish callback runs and both handlers are
        // cleared. Time scale goes back to 1 when there were no targets, and ActorID 1 writes a
        // debug log.
        actorAnimationController.OnFinish = () =>
        {
            if (command.OnFinish != null)
            {
                command.OnFinish();
            }
            actorAnimationController.OnFinish = null;
            animationEventListener.OnHitEvent = null;
            if (ActorID == 1)
            {
                Debug.Log(string.Format("ActorID({0})--actorAnimationController.OnFinish, commandID = {1}, Done = {2}  \n  \n", ActorID, command.CmdID, command.Done));
            }
            if (command.TargetList.Count <= 0)
            {
                Time.timeScale = 1f;
            }
        };

        return true;
    }

    /// <summary>
    /// Applies one hit's presentation. The hit count is HitType % 10, and 0 means nothing happens.
    /// HitIdx advances up to the count, so HitType 23 marks a continuous command done on its third
    /// call.
    /// </summary>
    private void HitTarget(AttackPerformanceInfo performanceInfo, stNormalAtkInfo attackInfo, DnmAIStateMachine targetMachine, ActorAtkCommand AtkCmd)
    {
        int nHitCount = 0;
        if (gameObject == null)
        {
            Debug.Log("Catch-----------------HitTarget() gameobject == null");
            return;
        }
        if (!NGUITools.GetActive(gameObject))
        {
            Debug.Log("Catch-----------------HitTarget() NGUITools.GetActive(gameObject) == false");
            return;
        }

        if (AtkCmd != null)
        {
            nHitCount = AtkCmd.HitType % 10;
            if (nHitCount <= 0)
                return;
            if (AtkCmd.HitIdx < nHitCount)
            {
                AtkCmd.HitIdx++;
            }
        }

        // The camera shakes when the row asks for it or the hit is critical, but never for skills
        // with n_MOVE_TYPE 2.
        bool bShake = performanceInfo.HitShake;
        if (AtkCmd != null && AtkCmd.Critical)
        {
            bShake = true;
        }
        if (AtkCmd != null && AtkCmd.SkillData != null && AtkCmd.SkillData.n_MOVE_TYPE == 2)
        {
            bShake = false;
        }

        if (attackInfo.nCritical == 3 && AtkCmd != null && !AtkCmd.Done)
        {
            if (AtkCmd.HitIdx >= nHitCount)
            {
                AtkCmd.Done = true;
            }
            if (CachedAIStateMachine != null)
            {
                CachedAIStateMachine.OnSkillFinish(AtkCmd);
            }
        }

        // nAllHp is added as a signed change; a lethal hit while AliveMobNum is 0 or less slows
        // time to 0.35, except for cut-ins.
        if (!performanceInfo.isCutIn && targetMachine != null)
        {
            long nHP = targetMachine.MyCreature.HP;
            long nLeftHP = nHP + attackInfo.nAllHp;
            if (nLeftHP <= 0 && DnmAIModule.Instance.AliveMobNum <= 0)
            {
                Debug.Log(string.Format("DnmAIModule.Instance.AliveMobNum - 1 = {0} - 1 = {1}", DnmAIModule.Instance.AliveMobNum, DnmAIModule.Instance.AliveMobNum - 1));
                Time.timeScale = 0.35f;
            }
        }

        if (bShake)
        {
            Singleton<CameraShakeController>.Instance.ShakeSec = 0.2f;
            Singleton<CameraShakeController>.Instance.ShakeActor(0.75f);
            Singleton<CameraShakeController>.Instance.ShakeScene();
        }

        if (performanceInfo.hitClip != null)
        {
            DNMTools.PlaySound(performanceInfo.hitClip);
        }
    }

    /// <summary>
    /// Shows a pooled floating number for amount, parsed as a signed long (non-numbers count as 0).
    /// It picks a pool by criticalType and sign, tints the actor from hurtColor to grey over 0.5 s
    /// unless it is a clone model, places the label by one of three layouts, and returns it to the
    /// pool when its color tween ends.
    /// </summary>
    public void ShowHPText(string amount, Color hurtColor, int criticalType, bool bAppHitType, int nHitIdx, bool bCutIn)
    {
        if (!Config.EnableBattleMessageNotification)
            return;
        if (string.IsNullOrEmpty(amount))
            return;

        if (m_HPBarTrans != null)
        {
            NGUITools.SetActive(m_HPBarTrans.gameObject, true);
        }

        long nValue = 0;
        int nFontSize = 18;
        bool bBigText = false;
        if (!long.TryParse(amount, out nValue))
        {
            nValue = 0;
        }

        switch (criticalType)
        {
            // Types 0 and 3: zero or negative values use damage text and positive ones heal text;
            // cut-ins use the larger 28-point variants.
            case 0:
            case 3:
                if (nValue <= 0)
                {
                    if (bCutIn)
                    {
                        m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("CutInText");
                        nFontSize = 28;
                        bBigText = true;
                    }
                    else
                    {
                        m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("HurtText");
                    }
                }
                else if (nValue > 0)
                {
                    if (bCutIn)
                    {
                        m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("CriAddText");
                        nFontSize = 28;
                        bBigText = true;
                    }
                    else
                    {
                        m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("HPText");
                    }
                }
                break;
            // Type 1 uses critical pools at 28 points; a value of exactly 0 picks no new object.
            case 1:
                if (nValue < 0)
                {
                    m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("CriticalText");
                }
                else if (nValue > 0)
                {
                    m_HurtTextObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("CriAddText");
                }
                nFontSize = 28;
                break;
            // Miss text is placed at a random x within 10 of the anchor, rises 50 units, and
            // returns without tinting the actor.
            case 2:
                {
                    GameObject missObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool("Miss");
                    if (missObj != null)
                    {
                        Billboard missBillboard = missObj.GetComponent<Billboard>();
                        if (missBillboard != null)
                        {
                            missBillboard.m_Camera = DnmAIModule.Instance.m_3DCamera;
                        }
                        Transform missTrans = missObj.transform;
                        missTrans.parent = m_ShowTextTrans;
                        missTrans.localPosition = new Vector3(UnityEngine.Random.Range(-10f, 10f), -100f, 50f);
                        missTrans.localScale = Vector3.one * 0.5f;
                        TweenY missTweenY = missObj.GetComponent<TweenY>();
                        missTweenY.from = missTrans.localPosition.y;
                        missTweenY.to = missTrans.localPosition.y + 50f;
                        TweenColor missTweenColor = missObj.GetComponent<TweenColor>();
                        EventDelegate.Add(missTweenColor.onFinished, OnHurtFinish, true);
                        NGUITools.SetActive(missObj, true);
                        missObj.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
                        missObj.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
                    }
                }
                return;
        }

        if (actorUpgradeInfo != null)
        {
            bool bCloneModel = false;
            if (CachedAIStateMachine != null && CachedAIStateMachine.MyCreature != null && CachedAIStateMachine.MyCreature.IsCloneModel)
            {
                bCloneModel = true;
            }

            if (!bCloneModel)
            {
                Color toColor = new Color(0.5f, 0.5f, 0.5f, 1f);
                TweenColor actorTweenColor = UITweener.Begin<TweenColor>(CachedGameObject, 0.5f);
                actorTweenColor.Mat = actorUpgradeInfo.ActorMaterial;
                actorTweenColor.from = hurtColor;
                actorTweenColor.to = toColor;
            }
        }

        if (m_HurtTextObj != null)
        {
            // Positive values get a "+" prefix and the ShowText anchor; others go under the HP bar
            // transform.
            if (nValue > 0)
            {
                amount = "+" + amount;
            }

            Transform parentTrans = m_HPBarTrans;
            if (nValue > 0)
            {
                parentTrans = m_ShowTextTrans;
            }

            UILabel label = m_HurtTextObj.GetComponent<UILabel>();
            label.text = amount;
            label.fontSize = nFontSize;
            label.cachedTransform.parent = parentTrans;
            label.cachedTransform.localScale = Vector3.one;
            Vector3 vPos = label.cachedTransform.localPosition;

            Billboard billboard = m_HurtTextObj.GetComponent<Billboard>();
            if (billboard != null)
            {
                billboard.m_Camera = DnmAIModule.Instance.m_3DCamera;
            }

            // Numbered hit layout: hit 1 sits left, hit 2 center, any other index right, each at
            // scale 3, rising 50 units into place.
            if (bAppHitType)
            {
                if (nHitIdx == 1)
                {
                    vPos.x = -300f;
                    vPos.y = -40f;
                }
                else if (nHitIdx == 2)
                {
                    vPos.x = 0f;
                    vPos.y = 10f;
                }
                else
                {
                    vPos.x = 300f;
                    vPos.y = -30f;
                }
                vPos.z = 0f;
                label.cachedTransform.localPosition = vPos;
                label.cachedTransform.localScale = Vector3.one * 3f;
                TweenY hitTweenY = m_HurtTextObj.GetComponent<TweenY>();
                hitTweenY.from = vPos.y - 50f;
                hitTweenY.to = vPos.y;
            }
            else if (criticalType == 1 || bBigText)
            {
                if (nValue > 0)
                {
                    // Starting from 0, the first positive number goes to x -10 with z -40 and the
                    // next to x 10 with z 40; negatives alternate between -110 and 110.
                    m_nHpTextPos = m_nHpTextPos >= 0 ? -10 : 10;
                    vPos.x = m_nHpTextPos;
                    vPos.y = 0f;
                    vPos.z = m_nHpTextPos < 0 ? -40f : 40f;
                    label.cachedTransform.localPosition = vPos;
                    label.cachedTransform.localRotation = Quaternion.identity;
                }
                else
                {
                    m_nHpTextPos = m_nHpTextPos >= 0 ? -110 : 110;
                    vPos.x = m_nHpTextPos;
                    vPos.y = 35f;
                    vPos.z = -60f;
                    label.cachedTransform.localPosition = vPos;
                    label.cachedTransform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                // Default layout: damage appears three times larger with up to 50 units of random
                // x, heal with up to 10; both rise 100 units linearly.
                float fPosX = 0f;
                float fPosZ = 0f;
                Vector3 vScale = Vector3.one;
                if (nValue < 0)
                {
                    vScale = Vector3.one * 3f;
                    fPosX = UnityEngine.Random.Range(-50f, 50f);
                    fPosZ = -60f;
                }
                else
                {
                    fPosX = UnityEngine.Random.Range(-10f, 10f);
                }
                vPos.x = fPosX;
                vPos.y = -100f;
                vPos.z = fPosZ;
                label.cachedTransform.localPosition = vPos;
                label.cachedTransform.localScale = vScale;
                label.cachedTransform.localRotation = Quaternion.identity;
                TweenY textTweenY = m_HurtTextObj.GetComponent<TweenY>();
                textTweenY.from = vPos.y;
                textTweenY.to = vPos.y + 100f;
                textTweenY.method = UITweener.Method.Linear;
            }

            TweenColor textTweenColor = m_HurtTextObj.GetComponent<TweenColor>();
            EventDelegate.Add(textTweenColor.onFinished, OnHurtFinish);
            NGUITools.SetActive(m_HurtTextObj, true);
            m_HurtTextObj.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
            m_HurtTextObj.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Places a pooled critical sprite under the HP bar, 50 units below the given point at scale 3.
    /// It rises 50 units and goes back to the pool when its color tween ends; a null sprite is
    /// ignored.
    /// </summary>
    private void ShowCriticalText(GameObject CriticalSprite, Vector3 vTextPos)
    {
        if (CriticalSprite == null)
            return;

        Transform spriteTrans = CriticalSprite.transform;
        spriteTrans.parent = m_HPBarTrans;
        spriteTrans.localPosition = new Vector3(vTextPos.x, vTextPos.y - 50f, 50f);
        spriteTrans.localScale = Vector3.one * 3f;
        spriteTrans.localRotation = Quaternion.identity;

        TweenY tweenY = CriticalSprite.GetComponent<TweenY>();
        tweenY.from = spriteTrans.localPosition.y;
        tweenY.to = spriteTrans.localPosition.y + 50f;

        TweenColor tweenColor = CriticalSprite.GetComponent<TweenColor>();
        EventDelegate.Add(tweenColor.onFinished, OnHurtFinish, true);
        NGUITools.SetActive(CriticalSprite, true);
        CriticalSprite.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
        CriticalSprite.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// UITweener.current is the tween whose finish event is running, so its object is returned to
    /// the pool.
    /// </summary>
    private void OnHurtFinish()
    {
        if (UITweener.current != null)
        {
            Singleton<ObjectPoolManager>.Instance.RetrieveObject(UITweener.current.gameObject);
        }
    }

    /// <summary>
    /// Applies a signed HP change, clamped to 0..MaxHP: HP 80 of 100 plus 50 gives 100, and minus
    /// 90 gives 0. LastHP keeps the previous value. A lethal cut-in hides the bar and flags
    /// m_bCutInKill before the bar refreshes.
    /// </summary>
    public void ModifyHealth(int nValue = 0, bool isCutIn = false, bool showLifeBar = true)
    {
        if (INVINCIBLE)
        {
            nValue = 0;
        }

        int nLastHP = CachedAIStateMachine.MyCreature.HP;
        int nNewHP = nLastHP + nValue;
        CachedAIStateMachine.MyCreature.LastHP = nLastHP;
        if (nNewHP > 0)
        {
            int nHP = nNewHP;
            if (nHP > CachedAIStateMachine.MyCreature.MaxHP)
            {
                nHP = CachedAIStateMachine.MyCreature.MaxHP;
            }
            CachedAIStateMachine.MyCreature.HP = nHP;
        }
        else
        {
            CachedAIStateMachine.MyCreature.HP = 0;
            if (isCutIn)
            {
                showLifeBar = false;
                CachedAIStateMachine.MyCreature.m_Attribute.m_bCutInKill = true;
            }
        }

        UpdateLifeBar(showLifeBar);
    }

    /// <summary>
    /// Shows or hides the bar by its visible mode and sets the fill to HP / MaxHP, 0 when MaxHP is
    /// 0, so 30 of 120 gives 0.25. It then notifies the battle UI, writes the optional "HP / Max"
    /// label, updates the dead flag and notifies the state machine.
    /// </summary>
    public void UpdateLifeBar(bool showLifeBar = true)
    {
        if (CachedAIStateMachine == null)
            return;
        if (CachedAIStateMachine.MyCreature == null)
            return;

        if (showLifeBar && m_LifeBar != null)
        {
            if (m_LifeBar.m_VisibleMode == VisibleMode.e_Disable)
            {
                m_LifeBar.SetActive(false);
            }
            else
            {
                m_LifeBar.SetActive(true);
            }
        }

        float fRate = 0f;
        int nMaxHP = CachedAIStateMachine.MyCreature.MaxHP;
        if (nMaxHP > 0)
        {
            fRate = (float)CachedAIStateMachine.MyCreature.HP / (float)nMaxHP;
        }

        if (m_LifeBar != null)
        {
            // The bar's denominator only grows; a larger MaxHP also resets DamagePerValue to the
            // current rate.
            if (nMaxHP > m_LifeBar.m_fDenominator)
            {
                m_LifeBar.m_fDenominator = nMaxHP;
                m_LifeBar.DamagePerValue = fRate;
            }
            m_LifeBar.SetValue(fRate);
        }

        BattleUIController.Instance.OnNotifyUpeateHP(CachedAIStateMachine.MyCreatureID, fRate);

        if (ModuleBase<SaveDataMgr>.Instance.m_bShowLabelHP && m_LifeBar != null && m_LifeBar.m_Label != null)
        {
            m_LifeBar.m_Label.text = string.Format("{0} / {1}", CachedAIStateMachine.MyCreature.HP, nMaxHP);
        }

        CheckIsDead();
        CachedAIStateMachine.NotifyUpdateUI();
    }

    /// <summary>
    /// Counts an actor with no state machine as dead; HP at or below 0 sets m_bDead, which nothing
    /// here clears.
    /// </summary>
    public bool CheckIsDead()
    {
        if (CachedAIStateMachine == null)
            return true;

        if (CachedAIStateMachine.MyCreature.HP <= 0)
        {
            CachedAIStateMachine.MyCreature.m_Attribute.m_bDead = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restores normal speed after slow motion, except when the UI is in fast-forward.
    /// </summary>
    public void TimeNormal()
    {
        if (!BattleUIController.Instance.FastForward)
        {
            Time.timeScale = 1f;
        }
    }

    public void NotifyFocusToAnother()
    {
        m_LifeBar.m_VisibleMode = VisibleMode.e_TimeToHide;
        m_LifeBar.SetActive(false);
    }

    /// <summary>
    /// Spawns a skill area preview under the shared effect root from the skill's PERFORMANCE
    /// s_TARGET_CASTLOOP effect. It returns null when input is missing or not playing, or when the
    /// name is blank after trimming or the prefab is missing. The prefab's transform is copied onto
    /// the new instance.
    /// </summary>
    public GameObject PlaySkillPreviewFX(SkillPreviewRenderer.InitialInput skillPreviewInput)
    {
        if (skillPreviewInput == null)
            return null;
        if (skillPreviewInput.SkillData == null)
            return null;
        if (!skillPreviewInput.IsPlay)
            return null;

        PERFORMANCE performance = ConstDataUtil.GetRowData<PERFORMANCE>(skillPreviewInput.SkillData.n_FX);
        string fxName = performance.s_TARGET_CASTLOOP.Trim();
        if (fxName.Length <= 0)
            return null;

        GameObject fxPrefab = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(fxName);
        if (fxPrefab == null)
            return null;

        GameObject previewObj = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), fxPrefab);
        DNMTools.CopyTotalTransform(fxPrefab, previewObj);
        SkillPreviewRenderer previewRenderer = previewObj.AddComponent<SkillPreviewRenderer>();
        previewRenderer.Initial(skillPreviewInput);
        return previewObj;
    }

    /// <summary>
    /// Spawns an effect under the shared effect root. With a follow node it is parented to that
    /// node at zero local position plus a world offset; without one it is placed at the actor's
    /// world position and does not follow. Scale multiplies the prefab's own. bAddList dedupes by
    /// prefab name and stores the instance.
    /// </summary>
    public void ShowFX(GameObject fxPrefab, FxType eFxType, float fxScale = 1f, bool bAddList = false)
    {
        if (fxPrefab == null)
            return;
        if (m_FxList == null)
            return;

        if (bAddList)
        {
            // Tracked effects need a non-empty name, and an existing entry with the same name
            // blocks a new one, cast loops included.
            if (string.IsNullOrEmpty(fxPrefab.name))
                return;
            if (m_FxList.ContainsKey(fxPrefab.name))
                return;
        }

        GameObject effectObj = NGUITools.AddChild(NcEffectBehaviour.GetRootInstanceEffect(), fxPrefab);
        if (effectObj == null)
        {
            string prefabName = fxPrefab.name;
            if (string.IsNullOrEmpty(prefabName))
            {
                prefabName = "UnKnow";
            }
            Debug.Log(string.Format("ShowFX effectObj = null, Prefab = {0}", prefabName));
            return;
        }

        FxFollowNode followNode = fxPrefab.GetComponent<FxFollowNode>();
        Vector3 vOffset = Vector3.zero;
        if (followNode == null || string.IsNullOrEmpty(followNode.nodeName))
        {
            m_EffectPoint = null;
        }
        else
        {
            if (m_EffectPoint == null || m_EffectPoint.name != followNode.nodeName)
            {
                m_EffectPoint = Extension.FindInChild(CachedGameObject, followNode.nodeName);
            }
            vOffset = followNode.offsetPosition;
        }

        Vector3 vScale = effectObj.transform.localScale;
        vScale *= fxScale;
        if (m_EffectPoint == null)
        {
            effectObj.transform.position = CachedTransform.position + vOffset;
            effectObj.transform.localScale = vScale;
        }
        else
        {
            effectObj.transform.parent = m_EffectPoint.transform;
            effectObj.transform.localScale = vScale;
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.position += vOffset;
        }

        // A Direction follow node copies the node's local rotation and then flips it 180 degrees
        // about z.
        if (followNode != null && followNode.Direction && m_EffectPoint != null && m_EffectPoint.transform != null)
        {
            effectObj.transform.localRotation = m_EffectPoint.transform.localRotation;
            effectObj.transform.Rotate(0f, 0f, 180f);
        }

        if (bAddList)
        {
            // Cast loops go into the list and everything else into the name dictionary.
            if (eFxType == FxType.FxCastLoop)
            {
                m_ListCastingFx.Add(effectObj);
            }
            else
            {
                if (m_FxList.ContainsKey(fxPrefab.name))
                    return;
                m_FxList.Add(fxPrefab.name, effectObj);
            }
        }
    }

    /// <summary>
    /// Adds a persistent effect under the actor, or under its follow node, at most one per prefab
    /// name; a non-positive scale keeps the prefab's scale. FX_MOBWEAK also enables the collider so
    /// the actor can be pressed for the BlackGoddess sequence.
    /// </summary>
    public void AddFX(GameObject fxPrefab, float fScale = 1f)
    {
        if (fxPrefab == null)
            return;
        if (string.IsNullOrEmpty(fxPrefab.name))
            return;
        if (m_FxList == null)
            return;
        if (m_FxList.ContainsKey(fxPrefab.name))
            return;

        FxFollowNode followNode = fxPrefab.GetComponent<FxFollowNode>();
        if (followNode != null)
        {
            if (m_EffectPoint == null || m_EffectPoint.name != followNode.nodeName)
            {
                m_EffectPoint = Extension.FindInChild(CachedGameObject, followNode.nodeName);
            }
        }
        else
        {
            m_EffectPoint = null;
        }

        GameObject effectObj;
        if (m_EffectPoint == null)
        {
            effectObj = NGUITools.AddChild(CachedGameObject, fxPrefab);
        }
        else
        {
            effectObj = NGUITools.AddChild(m_EffectPoint, fxPrefab);
        }

        if (effectObj != null)
        {
            Vector3 vScale = effectObj.transform.localScale;
            if (fScale > 0f)
            {
                vScale *= fScale;
            }
            effectObj.transform.localScale = vScale;
        }

        m_FxList.Add(fxPrefab.name, effectObj);
        if (fxPrefab.name == "FX_MOBWEAK")
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Destroys and untracks one named effect. It returns true whenever the name is non-empty and
    /// the dictionary exists, even if nothing was found. FX_MOBWEAK on a non-player always disables
    /// the collider.
    /// </summary>
    public bool RemoveFX(string fxName)
    {
        if (string.IsNullOrEmpty(fxName))
            return false;
        if (m_FxList == null)
            return false;

        if (m_FxList.ContainsKey(fxName))
        {
            if (m_FxList[fxName] != null)
            {
                UnityEngine.Object.Destroy(m_FxList[fxName]);
            }
            m_FxList.Remove(fxName);
        }

        if (ActorID <= 0 && fxName == "FX_MOBWEAK")
        {
            collider.enabled = false;
        }
        return true;
    }

    /// <summary>
    /// Maps an effect type to the name stored in the PERFORMANCE row's column for that type and
    /// removes it. Cast loops ignore the name and clear every casting effect; unknown types, blank
    /// names or missing rows return false.
    /// </summary>
    public bool RemoveFX(int nFxFullID, FxType eFxType)
    {
        if (nFxFullID <= 0)
            return false;

        AttackPerformanceInfo info = NewPerformance(nFxFullID);
        string fxName = string.Empty;
        if (info.m_ConstData == null)
            return false;

        switch (eFxType)
        {
            case FxType.FxCastLoop:
                fxName = info.m_ConstData.s_CASTLOOP_fx;
                break;
            case FxType.FxCastOut:
                fxName = info.m_ConstData.s_CASTOUT;
                break;
            case FxType.FxProjectile:
                fxName = info.m_ConstData.s_PROJECTILE;
                break;
            case FxType.FxHit:
                fxName = info.m_ConstData.s_HIT;
                break;
            case FxType.Fx2ndHit:
                fxName = info.m_ConstData.s_2NDHIT_FX;
                break;
            case FxType.FxStatus:
                fxName = info.m_ConstData.s_STATUS_FX;
                break;
            case FxType.FxContinuous:
                fxName = info.m_ConstData.s_CONTINUOUS;
                break;
            default:
                return false;
        }

        if (string.IsNullOrEmpty(fxName))
            return false;

        bool bRemoved = false;
        if (eFxType == FxType.FxCastLoop)
        {
            bRemoved = RemoveCastingFx();
        }
        else
        {
            bRemoved = RemoveFX(fxName);
        }
        return bRemoved;
    }

    /// <summary>
    /// Destroys every casting effect through ComMethod and empties the list; returns false only
    /// when the list is null.
    /// </summary>
    public bool RemoveCastingFx()
    {
        if (m_ListCastingFx == null)
            return false;

        for (int i = 0; i < m_ListCastingFx.Count; i++)
        {
            if (m_ListCastingFx[i] != null)
            {
                ComMethod.SafeDestory(m_ListCastingFx[i]);
            }
        }
        m_ListCastingFx.Clear();
        return true;
    }

    /// <summary>
    /// Destroys every tracked and casting effect but keeps the dictionary, unlike ClearFx, which
    /// nulls it.
    /// </summary>
    public bool RemoveFX()
    {
        if (m_FxList != null)
        {
            foreach (string fxName in m_FxList.Keys)
            {
                ComMethod.SafeDestory(m_FxList[fxName]);
            }
            m_FxList.Clear();
        }
        RemoveCastingFx();
        return true;
    }

    /// <summary>
    /// Builds effect info from a PERFORMANCE ID with a placeholder Buff command that has no skill
    /// data, so isCutIn is false and BackDis is 0. Invalid IDs or missing rows return the default
    /// struct with every prefab null.
    /// </summary>
    public static AttackPerformanceInfo NewPerformance(int nFx)
    {
        AttackPerformanceInfo info = new AttackPerformanceInfo();
        if (nFx <= 0)
            return info;

        PERFORMANCE performance = ConstDataReader.Instance.GetRowByFullID<PERFORMANCE>(nFx);
        if (performance == null)
            return info;

        ActorAtkCommand buffCommand = new ActorAtkCommand();
        buffCommand.commandType = ActorCommandType.Buff;
        info = new AttackPerformanceInfo(buffCommand, performance);
        return info;
    }

    /// <summary>
    /// Plays the row's hit effect once, untracked, at its hit scale or 1.
    /// </summary>
    public void ShowHitFx(int nFx)
    {
        if (nFx <= 0)
            return;

        AttackPerformanceInfo info = NewPerformance(nFx);
        if (info.hitFx == null)
            return;

        float fScale = 1f;
        if (info.m_fHitScale > 0f)
        {
            fScale = info.m_fHitScale;
        }
        ShowFX(info.hitFx, FxType.FxHit, fScale, false);
    }

    /// <summary>
    /// Plays the row's second hit effect once, untracked, at its scale or 1.
    /// </summary>
    public void ShowHit2Fx(int nFx)
    {
        if (nFx <= 0)
            return;

        AttackPerformanceInfo info = NewPerformance(nFx);
        if (info.hitFx2 == null)
            return;

        float fScale = 1f;
        if (info.m_f2ndHitScale > 0f)
        {
            fScale = info.m_f2ndHitScale;
        }
        ShowFX(info.hitFx2, FxType.Fx2ndHit, fScale, false);
    }

    /// <summary>
    /// Scale rule: a positive table scale gives fSize times that scale, otherwise 1 / fSize. fSize
    /// 2 gives 3 with a table value of 1.5 and 0.5 with none. Status always uses 1 / fSize and
    /// projectiles 1; cast loop and continuous effects are tracked.
    /// </summary>
    public void PlayFx(int nFxFullID, FxType eFxType, float fSize)
    {
        if (nFxFullID <= 0)
            return;
        if (fSize <= 0f)
        {
            fSize = 1f;
        }

        AttackPerformanceInfo info = NewPerformance(nFxFullID);
        GameObject fxPrefab = null;
        float fScale = 1f;
        bool bAddList = false;

        switch (eFxType)
        {
            case FxType.FxCastLoop:
                fxPrefab = info.castLoopFx;
                bAddList = true;
                fScale = (info.m_fCastLoopScale > 0f) ? fSize * info.m_fCastLoopScale : 1f / fSize;
                break;
            case FxType.FxCastOut:
                fxPrefab = info.castOutFx;
                // Cast-out also plays its sound here.
                DNMTools.PlaySound(info.castOutClip);
                fScale = (info.m_fCastOutScale > 0f) ? fSize * info.m_fCastOutScale : 1f / fSize;
                break;
            case FxType.FxProjectile:
                fxPrefab = info.projectileFx;
                break;
            case FxType.FxHit:
                fxPrefab = info.hitFx;
                fScale = (info.m_fHitScale > 0f) ? fSize * info.m_fHitScale : 1f / fSize;
                break;
            case FxType.Fx2ndHit:
                fxPrefab = info.hitFx2;
                fScale = (info.m_f2ndHitScale > 0f) ? fSize * info.m_f2ndHitScale : 1f / fSize;
                break;
            case FxType.FxStatus:
                fxPrefab = info.statusFx;
                fScale = 1f / fSize;
                break;
            case FxType.FxContinuous:
                fxPrefab = info.continuousFx;
                bAddList = true;
                fScale = (info.m_fCountinuousScale > 0f) ? fSize * info.m_fCountinuousScale : 1f / fSize;
                break;
            default:
                return;
        }

        ShowFX(fxPrefab, eFxType, fScale, bAddList);
    }

    /// <summary>
    /// Moves the shadow under another object and shrinks it to zero over 0.25 s after the given
    /// delay.
    /// </summary>
    public void SetShadowParent(GameObject GameObj, float fDelayScaleSec)
    {
        if (m_shadow == null || GameObj == null)
            return;

        m_shadow.transform.parent = GameObj.transform;
        TweenScale shadowTween = TweenScale.Begin(m_shadow, 0.25f, new Vector3(0f, 0f, 0f));
        shadowTween.delay = fDelayScaleSec;
    }

    /// <summary>
    /// Removes every effect and then runs the same cleanup as destruction, which nulls m_FxList.
    /// When the command asks for it, the legacy animation stops and the hurl sequence starts.
    /// </summary>
    private void PerformDeathBehaviour(ActorDeadCommand command)
    {
        RemoveFX();
        OnDestroy();
        if (command.ScreenShow)
        {
            actorAnimationController.animation.Stop();
            Singleton<HurlActorController>.Instance.StartHurl(this);
        }
    }

    /// <summary>
    /// Hides the life bar and the shadow.
    /// </summary>
    public void HideOther()
    {
        if (m_LifeBar != null)
        {
            m_LifeBar.TimeToHideBar();
            m_LifeBar.SetActive(false);
        }
        NGUITools.SetActive(m_shadow, false);
    }

    public void SetAllActSpeed(float fSpeed)
    {
        if (actorAnimationController == null)
            return;

        actorAnimationController.SetAllAnimationSpeed(fSpeed);
    }

    /// <summary>
    /// Reads false and ignores writes when there is no capsule collider.
    /// </summary>
    public bool ColliderEnable
    {
        get
        {
            if (m_CapCollider == null)
                return false;
            return m_CapCollider.enabled;
        }
        set
        {
            if (m_CapCollider != null)
            {
                m_CapCollider.enabled = value;
            }
        }
    }

    /// <summary>
    /// Capsule height; reads 0 and ignores writes without a capsule collider.
    /// </summary>
    public float CollierH
    {
        get
        {
            if (m_CapCollider == null)
                return 0f;
            return m_CapCollider.height;
        }
        set
        {
            if (m_CapCollider != null)
            {
                m_CapCollider.height = value;
            }
        }
    }

    /// <summary>
    /// Effect prefabs, audio clips, scales and flags resolved from one PERFORMANCE row for an
    /// attack; the default value has everything null or zero.
    /// </summary>
    public struct AttackPerformanceInfo
    {
        public ActorAtkCommand command;
        public PERFORMANCE m_ConstData;
        public GameObject hitFx;
        public GameObject hitFx2;
        public GameObject castOutFx;
        public GameObject castLoopFx;
        public GameObject continuousFx;
        public GameObject projectileFx;
        public GameObject statusFx;
        public float m_fCastLoopScale;
        public float m_fCastOutScale;
        public float m_fHitScale;
        public float m_f2ndHitScale;
        public float m_fCountinuousScale;
        public AudioClip castOutClip;
        public AudioClip hitClip;
        public Color hurtColor;
        public bool isCutIn;
        public bool HitShake;
        public int numberOfHit;
        public float BackDis;

        public AttackPerformanceInfo(ActorAtkCommand atkCommand, PERFORMANCE performanceData)
            : this()
        {
            command = atkCommand;
            m_ConstData = performanceData;
            // A null row leaves every field at its default.
            if (m_ConstData == null)
                return;

            hitFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_HIT);
            hitFx2 = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_2NDHIT_FX);
            castOutFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_CASTOUT_FX);
            castLoopFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_CASTLOOP_fx);
            continuousFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_CONTINUOUS);
            projectileFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_PROJECTILE);
            statusFx = Singleton<ObjectPoolManager>.Instance.GetPrefab<GameObject>(m_ConstData.s_STATUS_FX);
            // Audio assets are looked up by the row's names with ".Ado" appended.
            castOutClip = Singleton<ObjectPoolManager>.Instance.GetPrefab<AudioClip>(m_ConstData.s_CASTOUT_AUDIO + ".Ado");
            hitClip = Singleton<ObjectPoolManager>.Instance.GetPrefab<AudioClip>(m_ConstData.s_HIT_AUDIO + ".Ado");
            // One hit by default; hit events of 10 or more overwrite it.
            numberOfHit = 1;

            // s_SHDER_COLOR holds 0-255 components separated by commas: "255,128,0" gives roughly
            // (1, 0.5, 0) at alpha 0.5. Fewer than three parts give grey, and a non-numeric part
            // makes float.Parse throw.
            string[] colorParts = m_ConstData.s_SHDER_COLOR.Split(new char[] { ',' });
            if (colorParts.Length > 2)
            {
                hurtColor = new Color(float.Parse(colorParts[0]) / 255f, float.Parse(colorParts[1]) / 255f, float.Parse(colorParts[2]) / 255f, 0.5f);
            }
            else
            {
                hurtColor = Color.gray;
            }

            // Camera shake follows n_CAMERA_SHAKE above 0. Skill type 3 marks a cut-in, and any
            // positive move type sets BackDis to n_MOVE_RANGE.
            HitShake = m_ConstData.n_CAMERA_SHAKE > 0;
            isCutIn = false;
            BackDis = 0f;
            if (command != null && command.SkillData != null)
            {
                if (command.SkillData.n_SKILL_TYPE == 3)
                {
                    isCutIn = true;
                }
                if (command.SkillData.n_MOVE_TYPE > 0)
                {
                    BackDis = command.SkillData.n_MOVE_RANGE;
                }
            }

            m_fCastLoopScale = m_ConstData.f_CASTLOOP_SCALING;
            m_fCastOutScale = m_ConstData.f_CASTOUT_SCALING;
            m_fHitScale = m_ConstData.f_HIT_SCALING;
            m_f2ndHitScale = m_ConstData.f_2NDHIT_SCALING;
            m_fCountinuousScale = m_ConstData.f_CONTINUOUS_SCALING;
        }
    }
}
