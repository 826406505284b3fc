/*
 * Lays a set of actor models out on an ellipse, spins the ring one slot per swipe, and animates
 * models walking out and in when a new party is shown. Show picks the card list and starts
 * CreateMembers, which plays the exit of the old lineup, resets the angle, loads each card into
 * its slot and runs the entry sequences. The Angle setter drives UpdateAngle, which places every
 * transform and shades it by depth; Update lerps Angle during a tween and StopTween snaps it and
 * picks the front actor. runningTransition and isTweening together make IsRunning, which blocks
 * input while any animation plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ActorPlateController2 : UIView {
    /// <summary>
    /// Slots for the models; Awake hooks input on each, and CreateMembers loads memberList[i] into
    /// slot i.
    /// </summary>
    public ActorRender[] ActorLoaders;
    /// <summary>
    /// Height and Width are the z and x radii used by UpdateAngle, with the ellipse centred on the
    /// parent's origin.
    /// </summary>
    public int Height;
    public int Width;
    /// <summary>
    /// Degrees added to every slot's angle before it is placed.
    /// </summary>
    public float StartAngle;
    public Shader ActorShader;
    // 单位色的属性
    public Color ActorColor;
    /// <summary>
    /// Added to an actor's local z before scaling by ActorColorFactor, so an actor at z equal to
    /// -ActorColorZ keeps ActorColor unchanged.
    /// </summary>
    public float ActorColorZ;
    /// <summary>
    /// Actor transforms sorted by name; UpdateAngle and FindFrontActor walk slots in this order.
    /// </summary>
    private List<Transform> contents;
    private List<CardItem> memberList;
    private float toAngle;
    /// <summary>
    /// Degrees between neighbouring slots, 360 divided by the slot count.
    /// </summary>
    private float perAngle;
    /// <summary>
    /// Set from TweenToAngle until StopTween; Update only advances Angle while it is set, and only
    /// then does UpdateAngle turn actors along the ring.
    /// </summary>
    private bool isTweening;
    // 底盘动画播放完毕，可操作
    private bool isLoaded;
    // 角度偏差值
    private float angle;
    // 前排单位
    private ActorRender firstActor;
    // 过渡动画
    private IOperation runningTransition;
    // 判断是否点击的时间
    private float pressTime;
    /// <summary>
    /// Touch x at press, compared with the x at release to pick the spin direction.
    /// </summary>
    private float pressX;

    /// <summary>
    /// Largest gap in degrees at which Update treats the tween as finished.
    /// </summary>
    public float TweenThreshold = 0.001f;
    // 角色颜色的深浅 颜色深度系数
    public float ActorColorFactor = 0.1f;
    // 单位的前后移动速度
    public float ActorRotateDuration = 0.1f;
    /// <summary>
    /// Time for the final turn to face 180 degrees, after entering or after a spin.
    /// </summary>
    public float ActorRotateEndDuration = 0.2f;
    // 单位动画间的过度时间
    public float Duration = 1.0f;
    // 单位入场的时间
    public float EnterDuration = 1.2f;
    // 单位动画间的偏移量
    public float ActorMoveDistance = 25;
    //事件
    public event Action EndTweenEvent;
    public event Action StartTweenEvent;
    /// <summary>
    /// Setting an equal value does nothing; any change repositions every actor at once through
    /// UpdateAngle.
    /// </summary>
    public float Angle {
        get {
            return angle;
        }
        set {
            if (angle == value) {
                return;
            }
            angle = value;
            UpdateAngle();
        }
    }
    /// <summary>
    /// OnPress ignores input while this is true.
    /// </summary>
    public bool IsRunning {
        get {
            return isTweening || runningTransition != null;
        }
    }
    /// <summary>
    /// Hooks click and press on every slot, then builds the sorted transform list so contents and
    /// perAngle exist before any Show or press.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        foreach (ActorRender render in ActorLoaders) {
            UIEventListener el = UIEventListener.Get(render.gameObject);
            el.onClick += new UIEventListener.VoidDelegate(ActorClickHandler);
            el.onPress += new UIEventListener.BoolDelegate(ActorPressHandler);
        }
        UpdateContents();
    }
    public ActorRender FirstActor {
        get {
            return firstActor;
        }
    }
    private void UpdateContents() {
        contents = new List<Transform>();
        foreach (ActorRender var in ActorLoaders) {
            contents.Add(var.transform);
        }
        // Sorting by name makes ring order follow the transform names rather than the order of
        // ActorLoaders.
        contents.Sort((Transform x, Transform y) => {
            return x.name.CompareTo(y.name);
        });
        // With four slots this gives 90, so one spin moves the ring a quarter turn.
        perAngle = 360.0f / contents.Count;
    }
    /// <summary>
    /// A PartyItem yields its card list and a List&lt;CardItem&gt; is used as is; any other data or
    /// null leaves memberList null, which CreateMembers treats as an empty party and clears every
    /// slot.
    /// </summary>
    public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true) {
        if (data is PartyItem) {
            PartyItem item = (PartyItem)data;
            memberList = item.ListCardItem(true);
        } else {
            memberList = data as List<CardItem>;
        }
        StartCoroutine(CreateMembers());
        base.Show(data, callback, useTransition);

    }
    public void MoveTo(CardItem item) {
        int index = FindActorRenderIdx(item);
        if (index < 0) {
            return;
        }
        // Adds the slot's offset to the current ring angle and rounds to a whole slot; with
        // StartAngle 30, four slots, Angle 0 and index 1, 120/90 rounds to 1 and the tween target
        // is 90.
        float startAngle = angle % 360 + StartAngle + index * perAngle;
        TweenToAngle(Mathf.Round(startAngle / perAngle) * perAngle);
    }

    /// <summary>
    /// Linear search by reference on the card each slot last loaded; -1 when no slot holds it or
    /// there are no slots.
    /// </summary>
    public int FindActorRenderIdx(CardItem item) {
        if (ActorLoaders == null) {
            return -1;
        }
        int count = ActorLoaders.Length;
        for (int i = 0; i < count; ++i) {
            if (ActorLoaders[i].CurrentCardItem == item) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Snaps any running spin to its target so the ring is not left between slots.
    /// </summary>
    protected override void OnHide() {
        StopTween();
    }

    /// <summary>
    /// Runs as a coroutine in three phases: exit of the current lineup if one was fully shown,
    /// reset of the ring to angle 0, then loading and entry of the new members. Each phase waits on
    /// frames, so the caller returns at once.
    /// </summary>
    private IEnumerator CreateMembers() {
        if (StartTweenEvent != null) {
            StartTweenEvent();
        }
        // isLoaded is set only by ShowActorEndHandler, so a Show that arrives before the previous
        // entry finished skips the exit animation.
        if (isLoaded) {
            isLoaded = false;
            int count = ActorLoaders.Length;
            ParallelOperation removeOp = new ParallelOperation();
            // 等待动画播放完毕
            runningTransition = removeOp;
            for (int i = 0; i < count; ++i) {
                ActorRender actor = ActorLoaders[i];
                if (actor.Content == null) {
                    continue;
                }
                Vector3 moveFrom = actor.DefaultPos;
                Vector3 moveTo = moveFrom;
                moveTo.x += ActorMoveDistance; //进入和离场需要偏移
                SequenceOperation op = new SequenceOperation();
                // Each leaving actor plays RUN, turns its model to 90, then walks
                // ActorMoveDistance along +x from DefaultPos over EnterDuration; all slots do this
                // in parallel.
                op.Add(new CallbackWithParamOperation<ActorRender>(ActorRunState, actor));
                op.Add(new RotationOperation(actor.Content.gameObject, ActorRotateDuration) { IsFromTarget = true, ToValue = new Vector3(0, 90, 0) });
                op.Add(new PosXOperation(actor.gameObject, EnterDuration) { IsFromTarget = true, ToValue = moveTo.x });
                removeOp.Add(op);
            }
            removeOp.Execute();
            // Polls once per frame until every exit sequence is done, and only then unloads the
            // models.
            while (removeOp.IsRunning) {
                yield return new WaitForEndOfFrame();
            }
            RemoveAllMembers();
        }
        firstActor = null;
        // Resets the tween fields too, so a stale start angle or timer cannot carry into the new
        // lineup.
        fromAngle = 0;
        toAngle = 0;
        timeLeft = 0;
        Angle = 0;
        // Called explicitly because the Angle setter returns without updating when Angle is
        // already 0.
        UpdateAngle();

        if (memberList != null && memberList.Count > 0) {
            int count = memberList.Count;
            // 保证c不会出界
            count = Math.Min(count, ActorLoaders.Length);

            ParallelOperation showOP = new ParallelOperation();
            // Set before the loading loop so IsRunning is true and presses are ignored while
            // models load.
            runningTransition = showOP;
            for (int i = 0; i < count; ++i) {
                CardItem cardItem = memberList[i];
                ActorRender actor = ActorLoaders[i];
                if (cardItem != null) {
                    actor.Load(cardItem);
                    // Hidden while the asset loads; IsDone turns true once the loader has content,
                    // checked every frame.
                    actor.gameObject.SetActive(false);
                    while (!actor.IsDone) {
                        yield return 0;
                    }
                    actor.Content.transform.localEulerAngles = new Vector3(0, 90, 0);
                    // Entry mirrors the exit: the actor starts ActorMoveDistance left of
                    // DefaultPos, turned to 90, and walks back; with distance 25 and a default x
                    // of 0 it goes from -25 to 0.
                    Vector3 moveTo = actor.DefaultPos;
                    Vector3 moveFrom = moveTo;
                    moveFrom.x -= ActorMoveDistance;// 需要偏移
                    actor.transform.localPosition = moveFrom;
                    if (ActorShader != null) {
                        actor.Content.ReplaceShader(ActorShader);
                    }
                    UpdateActorColor(actor);
                    actor.gameObject.SetActive(true);
                    SequenceOperation op = new SequenceOperation();
                    op.Add(new CallbackWithParamOperation<ActorRender>(ActorRunState, actor));
                    op.Add(new PosXOperation(actor.gameObject, EnterDuration) { IsFromTarget = true, ToValue = moveTo.x });
                    op.Add(new CallbackWithParamOperation<ActorRender>(ActorReadyState, actor));
                    op.Add(new RotationOperation(actor.Content.gameObject, ActorRotateEndDuration) { IsFromTarget = true, ToValue = new Vector3(0, 180, 0) });
                    // Only the first member plays the selected animation and voice at the end of
                    // its entry.
                    if (i == 0) {
                        op.Add(new CallbackWithParamOperation<ActorRender>(ActorSelectedState, actor));
                    }
                    showOP.Add(op);
                } else {
                    // A null card in the list empties its slot.
                    actor.Unload();
                }
            }
            // Once all models are loaded and placed, every entry sequence starts together and
            // ShowActorEndHandler runs when all finish.
            yield return new WaitForEndOfFrame();
            runningTransition.Execute(ShowActorEndHandler);
        } else {
            RemoveAllMembers();
            // With no members the end handler runs at once, so isLoaded and EndTweenEvent behave
            // as after a normal entry.
            ShowActorEndHandler(null);
        }
    }
    /// <summary>
    /// Marks the lineup as shown so the next Show plays an exit first, frees input, and records the
    /// actor with the smallest z.
    /// </summary>
    private void ShowActorEndHandler(IOperation op) {
        isLoaded = true;
        runningTransition = null;
        firstActor = FindFrontActor();
        if (EndTweenEvent != null) {
            EndTweenEvent();
        }
    }
    private void ActorReadyState(ActorRender target) {
        target.PlayAnimation(ActorAnimation.RDY);
    }
    private void ActorRunState(ActorRender target) {
        target.PlayAnimation(ActorAnimation.RUN);
    }
    /// <summary>
    /// Stops any voice already playing before starting this card's first voice, so voices do not
    /// overlap.
    /// </summary>
    private void ActorSelectedState(ActorRender target) {
        target.PlayAnimation(ActorAnimation.WIN);
        DNMTools.StopVoice();
        DNMTools.PlayVoice(target.CurrentCardItem.Data.s_VOICE_1);
    }
    private void RemoveAllMembers() {
        int count = ActorLoaders.Length;
        for (int i = 0; i < count; ++i) {
            RemoveMemberAt(i);
        }
    }
    private void RemoveMemberAt(int index) {
        if (index < 0 || index >= ActorLoaders.Length) {
            return;
        }
        ActorRender render = ActorLoaders[index];
        render.Unload();
    }
    /// <summary>
    /// Places slot i at a = Angle % 360 + StartAngle + i * perAngle degrees: x = cos(a) * Width, z
    /// = sin(a) * Height, y untouched. With Width 200, Height 100 and a = 270 the slot lands at x ≈
    /// 0, z = -100, the smallest z, so FindFrontActor picks it.
    /// </summary>
    private void UpdateAngle() {
        if (contents == null || contents.Count == 0) {
            return;
        }
        int count = contents.Count;

        float baseAngle = angle % 360 + StartAngle;
        for (int i = 0; i < count; ++i) {
            Transform t = contents[i];
            Vector3 pos = t.localPosition; // 圆心为(0,0,0)
            float angle1 = baseAngle + i * perAngle;
            float temp = angle1 * Mathf.PI / 180; // Z轴角度值
            pos.z = Mathf.Sin(temp) * Height;
            pos.x = Mathf.Cos(temp) * Width;
            t.localPosition = pos;
            // While spinning each actor is turned to -90 - a degrees to face along the ring; at
            // rest every actor's own rotation is zeroed.
            if (isTweening) {
                Vector3 eurler = t.localEulerAngles;
                eurler.y = -90 - angle1;
                eurler.y %= 360;
                t.localEulerAngles = eurler;
            } else {
                t.localEulerAngles = Vector3.zero;//xyz
            }
            UpdateActorColor(ActorLoaders[i]);
        }
    }

    /// <summary>
    /// Darkens ActorColor by distance from depth -ActorColorZ: factor = min(|z + ActorColorZ| *
    /// ActorColorFactor, 1) is taken off r, g and b, alpha unchanged. With ActorColorZ 100, factor
    /// 0.002 and z = 100 this gives 0.4, so white becomes grey 0.6. Unloaded models are skipped.
    /// </summary>
    private void UpdateActorColor(ActorRender render) {
        if (ActorColorFactor == 0) { // 颜色不变化
            return;
        }
        float z = render.transform.localPosition.z;
        if (render.Content != null) {
            Color currentColor = ActorColor; // 角色的颜色白白的，不易看到
            z += ActorColorZ; // z应该减去zMax （在100的时候，角色有如白昼）
            float factor = z * ActorColorFactor;
            factor = Mathf.Abs(factor); // 只考虑距离远近，不考虑方向
            factor = Mathf.Min(factor, 1);
            currentColor.r -= factor;
            currentColor.g -= factor;
            currentColor.b -= factor;
            render.Content.ReplaceColor(currentColor);
        }
    }

    #region PressHandler
    /// <summary>
    /// A press snaps any tween and records time and x; a release within one second of real time
    /// spins one slot, a rightward drag with yaw 90 and any other, including no movement, with 270.
    /// Longer holds do nothing on release.
    /// </summary>
    private void OnPress(bool isPressed) {
        if (IsRunning) {
            return;
        }
        if (isPressed) {
            pressTime = Time.realtimeSinceStartup;
            pressX = UIHelper.TouchPosition.x;
            StopTween();
            if (StartTweenEvent != null) {
                StartTweenEvent();
            }
        } else {
            if (Time.realtimeSinceStartup - pressTime <= 1f) {
                float dir = UIHelper.TouchPosition.x - pressX;
                if (dir > 0) { // 顺时针
                    StartCoroutine(StartRun(90));
                } else { // 逆时针
                    StartCoroutine(StartRun(270));
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// The front actor turns in place to the given yaw while the others snap to it, all play RUN,
    /// and the ring tweens one slot. When both the turn and the tween end, every actor turns back
    /// to 180 and the new front actor plays its selected state; runningTransition holds each stage
    /// so input stays blocked until ActorRunEndHandler.
    /// </summary>
    private IEnumerator StartRun(float angel) {
        ParallelOperation runOp = new ParallelOperation();
        foreach (var actor in ActorLoaders) {
            if (actor.Content == null) {
                continue;
            }
            SequenceOperation op = new SequenceOperation();
            if (actor == firstActor) {
                op.Add(new RotationOperation(actor.Content.gameObject, ActorRotateDuration) { IsFromTarget = true, ToValue = new Vector3(0, angel, 0) }); // 原地转身
            } else {
                actor.Content.transform.localEulerAngles = new Vector3(0, angel, 0); // 转头
            }
            op.Add(new CallbackWithParamOperation<ActorRender>(ActorRunState, actor));
            runOp.Add(op);
        }
        runningTransition = runOp;
        runOp.Execute();

        float nextAngle = Angle;
        // Yaw 270 steps the ring back one slot and 90 forward; with four slots and Angle 90, a 270
        // run targets 0.
        if (angel > 180) {
            nextAngle -= perAngle;
        } else {
            nextAngle += perAngle;
        }
        TweenToAngle(Mathf.Round(nextAngle / perAngle) * perAngle);
        // Applied now so actors take their along-the-ring facing on the frame the tween starts.
        UpdateAngle(); // 手势操作为瞬间操作

        while (runOp.IsRunning || isTweening) {
            yield return new WaitForEndOfFrame();
        }
        // 恢复朝向
        ParallelOperation stopOp = new ParallelOperation();
        foreach (var actor in ActorLoaders) {
            if (actor.Content == null) {
                continue;
            }
            Transform trans = actor.Content.transform;
            // Copies the model's world yaw into its local yaw before UpdateAngle below zeroes the
            // actor's own rotation, so the model keeps its run heading and the turn to 180 starts
            // from there.
            trans.localEulerAngles = new Vector3(0, trans.eulerAngles.y, 0); // 转头
            SequenceOperation op = new SequenceOperation();
            op.Add(new CallbackWithParamOperation<ActorRender>(ActorReadyState, actor));
            op.Add(new RotationOperation(actor.Content.gameObject, ActorRotateEndDuration) { IsFromTarget = true, ToValue = new Vector3(0, 180, 0) });
            // firstActor was set again by StopTween when the tween ended.
            if (actor == firstActor) {
                op.Add(new CallbackWithParamOperation<ActorRender>(ActorSelectedState, actor));
            }
            stopOp.Add(op);
        }
        UpdateAngle();
        runningTransition = stopOp;
        stopOp.Execute(ActorRunEndHandler);
    }
    private void ActorRunEndHandler(IOperation op) {
        runningTransition = null;
    }

    #region StopTween

    /// <summary>
    /// Starts a lerp from the current Angle; the front actor stays cleared until StopTween picks it
    /// at the target.
    /// </summary>
    private void TweenToAngle(float toAngle) {
        firstActor = null;
        fromAngle = Angle;
        this.toAngle = toAngle;
        timeLeft = (0);
        isTweening = (true);
    }

    /// <summary>
    /// Jumps Angle to the target, so an interrupted spin still ends on a whole slot, then picks the
    /// front actor and fires EndTweenEvent; does nothing when no tween runs.
    /// </summary>
    public void StopTween() {
        if (!isTweening) {
            return;
        }
        Angle = (toAngle);
        isTweening = (false);
        firstActor = FindFrontActor();
        if (EndTweenEvent != null) {
            EndTweenEvent();
        }
    }

    #endregion
    // 找到最靠前的Actor
    private ActorRender FindFrontActor() {
        int count = contents.Count;
        if (count <= 0) {
            return null;
        }
        // Front means smallest local z; on a tie the earlier transform in name order wins.
        Transform frontActor = contents[0]; // 找到z轴最小的
        for (int i = 1; i < count; i++) {
            Transform t = contents[i];
            if (t.localPosition.z < frontActor.localPosition.z) {
                frontActor = t;
            }
        }
        return frontActor.GetComponent<ActorRender>();
    }
    #region OnClick
    private void ActorPressHandler(GameObject go, bool isPressed) {
        OnPress(isPressed);
    }
    /// <summary>
    /// A click only plays the attack animation on that slot; it does not move the ring.
    /// </summary>
    private void ActorClickHandler(GameObject go) {
        ActorRender actor = go.GetComponent<ActorRender>();
        if (actor != null) {
            actor.PlayAnimation(ActorAnimation.ATK);
        }
    }
    #endregion

    #region IUnityEntry OnUpdate
    private float fromAngle;
    private float timeLeft;
    //计算Angle，颜色状态，渲染角色状态
    private void Update() {
        if (isTweening) {
            // Advances by NGUI's RealTime.deltaTime and lerps along the shorter arc; from 0 to 90
            // with Duration 1, half a second gives 45. Setting Angle repositions every actor each
            // frame.
            timeLeft += RealTime.deltaTime;
            Angle = Mathf.LerpAngle(fromAngle, toAngle, timeLeft / Duration);

            // LerpAngle clamps at t=1, so the angular distance reaches zero after Duration seconds
            // and the tween always stops.
            if (Mathf.Abs(Mathf.DeltaAngle(Angle, toAngle)) <= TweenThreshold) {
                StopTween();
            }
        }
    }
    #endregion

}
