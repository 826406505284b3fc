/*
 * Runs the second treasure-hunt tutorial as one coroutine. It opens the treasure page, marks every
 * instance button with a bouncing finger while their colliders are off, and then points from the
 * first rabbit to the first instance button. It waits until a TreasureGetItemReq is sent and
 * returns success_GetItem. Tutorial input blocking and long-press detection are held for the whole
 * run. OnTerminate clears both and, if treasurePanel is still set, re-enables every button
 * collider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Galnevia.Tutorial;
using DivinaMProtocol;
using DivinaMProtocol.SearchTreasure;

public class SecondTreasureTutorialScript : TutorialScript
{
    /// <summary>
    /// Set while instance-button colliders may be disabled, and cleared once the item request is
    /// sent.
    /// </summary>
    private TreasureHuntControl treasurePanel;

    protected override IEnumerator OnTutorial(object data)
    {
        // 開始
        yield return new WaitForTutorialUI("4Main", -1);
        yield return new WaitForPopup();

        Singleton<UIManager>.Instance.OpenNewPage(UIName.TreasureHunt, null);
        yield return new WaitForUI(UIName.TreasureHunt, true, -1);
        treasurePanel = Singleton<UIManager>.Instance.FindUI(UIName.TreasureHunt, false) as TreasureHuntControl;
        if (treasurePanel == null)
        {
            Stop(); 
            yield break; 
        }

        TutorialManager.Instance.IsBlockUI = true;
        LongPressDetector.GlobalEnabled = false;

        // At least one rabbit is required, because the drag hint starts from RabbitGrid's first
        // child.
        if (treasurePanel.RabbitGrid.transform.childCount <= 0)
        {
            Debug.LogWarning("教學失敗, 沒有兔子");
            Stop(); 
            yield break;
        }

        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(1203), UnityEngine.Vector3.zero);
        yield return new WaitForClickAny();

        // Each instance button's collider is disabled and the button is raised above the mask at
        // depth 0. A finger is placed 165 units above it with a downward motion, and all fingers
        // are kept for removal.
        UnityEngine.GameObject tutorialFinger = UnityEngine.Resources.Load("Tutorial/TutorialFinger") as UnityEngine.GameObject;
        List<UnityEngine.GameObject> fingerList = new List<UnityEngine.GameObject>();
        TutorialManager.Instance.ShowMask();

        UIButton[] instanceBtns = treasurePanel.InstanceBtns;
        for (int i = 0; i < instanceBtns.Length; i++)
        {
            UIButton btn = instanceBtns[i];
            UnityEngine.GameObject btnObj = btn.gameObject;
            btn.collider.enabled = false;

            TutorialManager.Instance.MoveToTutorial(btnObj, 0);

            UnityEngine.GameObject finger = TutorialManager.Instance.AddTutorialChild(tutorialFinger);
            fingerList.Add(finger);
            UnityEngine.Vector3 posAtTutorial = TutorialManager.GetPositionAtTutorial(btnObj);
            posAtTutorial.y += 165;
            UnityEngine.Transform fingerTransform = finger.transform;
            fingerTransform.localPosition = posAtTutorial;

            MotionCursor transformCursor = finger.AddComponent<MotionCursor>();
            transformCursor.Direction = MotionCursor.MoveDirection.DOWN;
            transformCursor.playMotion();  
        }

        UnityEngine.GameObject titleTransform = Extension.FindInChild(treasurePanel.gameObject, "TREASURE_GLITTER");
        if (titleTransform != null)
        {
            TutorialManager.Instance.MoveToTutorial(titleTransform, 0);
        }
        
        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(1204), new UnityEngine.Vector3(0,-140,0));
        yield return new WaitForClickAny();
       
        // The first instance button is the target. All colliders are re-enabled, but only the
        // target stays on the tutorial layer.
        UIButton selectButton = treasurePanel.InstanceBtns[0];

        UIButton[] buttons = treasurePanel.InstanceBtns;
        for (int i = 0; i < buttons.Length; i++)
        {
            UIButton button = buttons[i];
            button.collider.enabled = true;
            if (button != selectButton)
            {
                TutorialManager.Instance.MoveToUI(button.gameObject);
            }
        }

        foreach (UnityEngine.GameObject finger in fingerList)
        {
            NGUITools.Destroy(finger);
        }
        fingerList = null; 

        // The target, the container at depth 1 and the rabbits at depth 0 stay above the mask so
        // only the drag is visible.
        TutorialManager.Instance.MoveToTutorial(selectButton.gameObject);
        TutorialManager.Instance.MoveToTutorial(treasurePanel.container, 1);

        UnityEngine.GameObject rabbitTransform = Extension.FindInChild(treasurePanel.gameObject, "Rabbits");
        // Falls back to RabbitGrid when no child named Rabbits is found.
        if (rabbitTransform == null) 
        {
            rabbitTransform = treasurePanel.RabbitGrid.gameObject;
        }
        TutorialManager.Instance.MoveToTutorial(rabbitTransform, 0);
        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(1205), new UnityEngine.Vector3(0, 176, 0));

        // One finger starts 50 units above the first rabbit and is given moveTo 50 units above the
        // target button.
        FingerController fingerController = TutorialManager.Instance.AddTutorialChild(tutorialFinger).AddComponent<FingerController>();
        UnityEngine.Vector3 fingerStartPos = TutorialManager.GetPositionAtTutorial(treasurePanel.RabbitGrid.GetChild(0).gameObject);
        fingerStartPos.y += 50f;
        UnityEngine.Vector3 fingerEndPos = TutorialManager.GetPositionAtTutorial(selectButton.gameObject);
        fingerEndPos.y += 50f;
        fingerController.transform.localPosition = fingerStartPos;
        fingerController.moveTo = fingerEndPos;

        Type getRewardType = typeof(TreasureGetItemReq);
        // Polls each frame until the item request is queued. After that the colliders are already
        // enabled, so the field is cleared, the finger removed and the mask hidden before waiting
        // for success_GetItem.
        while (!Singleton<GameServerService>.Instance.ContainsRequest(getRewardType))
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }

        treasurePanel = null;
        NGUITools.Destroy(fingerController.gameObject);

        TutorialManager.Instance.HideMask();
        yield return new WaitForResponse(getRewardType, Response_Result.success_GetItem, -1);

        // 結束
        TutorialManager.Instance.IsBlockUI = false;
        LongPressDetector.GlobalEnabled = true;
    }

    /// <summary>
    /// Resets the global flags unconditionally, and restores button colliders only if the request
    /// was never reached.
    /// </summary>
    protected override void OnTerminate()
    {
        TutorialManager.Instance.IsBlockUI = false;
        LongPressDetector.GlobalEnabled = true;

        if (treasurePanel != null)
        {
            foreach (UIButton button in treasurePanel.InstanceBtns)
            {
                button.collider.enabled = true;
            }
            treasurePanel = null;
        }
    }
}
