/*
 * Runs a sudden event that drops gift boxes; the event row gives the gift table ID, the number of
 * boxes and their lifetime in seconds. OnLoad builds every box up front. Once the game clock
 * reaches a configured start second, Run steps through a state sequence: it shows the cut-in image
 * until its tween finishes, shows each box's effect, waits 0.9 seconds, places the boxes at their
 * landing points, and then lets them run until their lifetime ends. Clicks are handled inside
 * DropBox. This class hides boxes whose open animation has finished and, at expiry, destroys all
 * boxes and hides the controller object.
 */
using System;
using System.Collections.Generic;
using DnmAI;
using UnityEngine;
using Module_Syntax;
using StateCreator;
using Galnevia.Common;

public class GodBoxEventEx : SuddenEvent
{
    public enum State
    {
        None = 0,
        PlayImageCutIn, //通知圖
        ShowDropBoxEffect,
        ShowDropBox, //掉落動畫
        DropBoxRun,
    }

    /// <summary>
    /// Row ID in const data that holds the n_GIFT_i and n_CHANCE_i columns read by CreateBox.
    /// </summary>
    int _itemID;
    /// <summary>
    /// Requested box count; CreateBox overwrites it with the number of boxes actually made.
    /// </summary>
    int _dropNum;
    int _boxLifeSec;
    int _eventStartSec;
    
    State _state;
    List<DropBox> _listDropBox = new List<DropBox>();
    SuddenEventCtrller _eventCtrller;
    /// <summary>
    /// Both deadlines start at construction time and get their real values only when their states
    /// begin.
    /// </summary>
    DateTime _dropBoxEffectEndTime = DateTime.Now;
    DateTime _dropBoxLifeEndTime = DateTime.Now;

    public GodBoxEventEx(SUDDEN EventData)
    {
        _itemID = EventData.n_VALUE_1;
        _dropNum = EventData.n_VALUE_2;
        _boxLifeSec = EventData.n_VALUE_3;
    }

    /// <summary>
    /// Fails when the owning machine is not a SuddenEventCtrller. Otherwise it reads the start
    /// second, sets the controller's actor object to a fixed position, rotation and scale, and
    /// marks the state as running.
    /// </summary>
    public override bool Init()
    {
        _eventCtrller = Machine as SuddenEventCtrller;
        if (_eventCtrller == null)
            return false;

        _eventStartSec = ConstDataUtil.GetIVariable("SHOWGIRL_START_TIME", 15);

        var _objTransform = _eventCtrller.m_ActorObj.transform;
        _objTransform.localPosition = new Vector3(60, 5, 20);
        _objTransform.localEulerAngles = new Vector3(0f, 250f, 0f);
        _objTransform.localScale = new Vector3(1.35f, 1.35f, 1.35f);

        Status = CState.StateStatus.e_RUN;

        return true;
    }

    /// <summary>
    /// Boxes are created before the cut-in plays. The event panel is hidden so that RunCutIn finds
    /// it inactive and starts the tween.
    /// </summary>
    public override void OnLoad()
    {
        DropBox.Init();
        CreateBox(_itemID);

        NGUITools.SetActive(SuddenEventCtrller.m_PanelEventObj, false);
        _state = State.PlayImageCutIn;
    }

    public override void Run()
    {
        //醫生出現前
        if (_eventStartSec > (int)DnmAIModule.Instance.m_fRunGameSec)
        {
            // The run time is truncated before comparing: with a start of 15, 14.9 becomes 14 and
            // returns here, while 15.0 lets the states run.
            return;
        }

        // None and any other value do nothing.
        switch(_state)
        {
            case State.PlayImageCutIn:
                RunCutIn();
                break;
            case State.ShowDropBoxEffect:
                RunShowDropBoxEffect();
                break;
            case State.ShowDropBox:
                RunShowDropBox();
                break;
            case State.DropBoxRun:
                DropBoxRun();
                break;
        }
    }

    /// <summary>
    /// Runs on each call while the panel is inactive; turning the panel on makes later calls skip,
    /// so the finish callback is added only once. The state moves on only from OnCutInFinish.
    /// </summary>
    private void RunCutIn()
    {
        if (!SuddenEventCtrller.m_PanelEventObj.activeSelf)
        {
            var assistImage = SuddenEventCtrller.m_PanelEventObj.FindInChild("AssistImage");
            if (assistImage != null)
            {
                var tween = assistImage.GetComponent<TweenNull>();
                EventDelegate.Add(tween.onFinished, OnCutInFinish);
                tween.PlayForward();
            }   
            NGUITools.SetActive(SuddenEventCtrller.m_PanelEventObj, true);
        }
    }

    private void OnCutInFinish()
    {
        var assistImage = SuddenEventCtrller.m_PanelEventObj.FindInChild("AssistImage");
        if (assistImage != null)
        {
            assistImage.SetActive(false);
        }

        _state = State.ShowDropBoxEffect;
    }

    /// <summary>
    /// Completes in a single call: every effect is shown and the 0.9-second wait starts straight
    /// away.
    /// </summary>
    private void RunShowDropBoxEffect()
    {
        foreach (var item in _listDropBox)
        {
            item.ShowEffect();
        }
        _dropBoxEffectEndTime = DateTime.Now.AddSeconds(0.9f);
        _state = State.ShowDropBox;
    }

    /// <summary>
    /// DoDrop(1) puts every box directly at its landing point, and the lifetime countdown starts
    /// here.
    /// </summary>
    private void RunShowDropBox()
    {
        if (DateTime.Now <= _dropBoxEffectEndTime)
            return;

        foreach(var item in _listDropBox)
        {
            item.DoDrop(1);
        }
        _dropBoxLifeEndTime = DateTime.Now.AddSeconds(_boxLifeSec);
        _state = State.DropBoxRun;
    }

    private void DropBoxRun()
    {
        CheckBoxLife();
        CheckMoveOnBox();
    }

    /// <summary>
    /// After expiry, destroys every box object, empties the list, calls OnRevertSelect(null) and
    /// hides the controller object. Once the list is empty, later calls repeat only the last two
    /// steps.
    /// </summary>
    public void CheckBoxLife()
    {
        if (DateTime.Now <= _dropBoxLifeEndTime)
            return;
        
        for (int i = 0; i < _listDropBox.Count; i++)
        {
            if (_listDropBox[i].m_BoxObj == null)
                continue;

            NGUITools.Destroy(_listDropBox[i].m_BoxObj);
        }

        _listDropBox.Clear();
        Actor3DBehaviour.OnRevertSelect(null);
        if (_eventCtrller != null && _eventCtrller.gameObject != null)
        {
            NGUITools.SetActive(_eventCtrller.gameObject, false);
        }
    }

    /// <summary>
    /// Works only strictly before expiry; from that point on CheckBoxLife takes over the boxes.
    /// </summary>
    public void CheckMoveOnBox()
    {
        if (DateTime.Now >= _dropBoxLifeEndTime)
            return;

        for (int i = 0; i < _listDropBox.Count; i++)
        {
            if (_listDropBox[i] == null)
                continue;

            if (_listDropBox[i].m_BoxObj == null)
                continue;

            _listDropBox[i].CheckMoveOn();
        }   
    }

    /// <summary>
    /// Builds a weighted table from up to ten n_GIFT_i/n_CHANCE_i column pairs, with each positive
    /// chance taking the next run of consecutive integers, then draws _dropNum times. Example:
    /// chances 30, 0, 20 give 1–30 to gift 1 and 31–50 to gift 3, while gift 2 is skipped and uses
    /// no numbers.
    /// </summary>
    private void CreateBox(int constID)
    {
        //寶箱
        if (constID <= 0)
            return;

        var data = ConstDataUtil.GetRowData(constID);
        if (data == null)
            return;

        var maxCount = 10;
        int minRand = 0, maxRand = 0;
        CListRange listRange = new CListRange();
        for (int i = 0; i < maxCount; i++)
        {
            var idx = i + 1;
            var enemyGroup = ConstDataUtil.ParseCol<int>(data, string.Format("n_GIFT_{0}", idx));
            if (enemyGroup <= 0)
                continue;

            var per = ConstDataUtil.ParseCol<int>(data, string.Format("n_CHANCE_{0}", idx));
            if (per <= 0)
                continue;
            
            // A span is skipped when the running total leaves the positive range or the span comes
            // out empty.
            minRand = maxRand + 1;
            maxRand = maxRand + per;
            if (minRand < 0 || maxRand <= 0)
                continue;

            if (minRand > maxRand)
                continue;

            CRange<int> range = new CRange<int>(idx, enemyGroup, minRand, maxRand);
            listRange.Add(range);
        }

        var n = 0;
        // Draws that fail or give a non-positive ID create no box, so n counts only the boxes made
        // and becomes the new _dropNum.
        for (int i = 0; i < _dropNum; i++)
        {
            var range = listRange.GetRand();
            if (range == null)
                continue;

            int skillFullID = range.m_iVal;
            if (skillFullID <= 0)
                continue;

            // Queues the skill ID for precaching before the box that will grant it is created.
            DnmAIModule.Instance.m_ListPreCacheSkID.Add(skillFullID);

            DropBox db = new DropBox();
            db.Create();
            db.AddGift(skillFullID);
            _listDropBox.Add(db);

            if (db.m_BoxObj != null) 
            {
                // Boxes are named Box0, Box1 and so on, in creation order.
                db.m_BoxObj.name = string.Format("Box{0}", n);
            }

            n++;
        }

        _dropNum = n;
    }
}
