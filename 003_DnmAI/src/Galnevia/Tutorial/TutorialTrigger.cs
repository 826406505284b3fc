/*
 * Tutorial steps that show hint visuals when constructed, wait for the player, and remove those
 * visuals in Clean. DNMActorClick waits for a press on an actor under a finger that moves down
 * toward it. DNMActorMoveTo shows an arrow, a sliding finger and the movable area, and finishes
 * once the actor stands still inside the radius. DNMClickAny shows a tip, reveals its click mark
 * after a delay and finishes when the button is released.
 */
using UnityEngine;
using DnmAI;

namespace Galnevia.Tutorial
{
    /// <summary>
    /// 等DNM被選中
    /// </summary>
    public class DNMActorClick : WaitForClick
    {
        DnmAIStateMachine target;
        GameObject finger;

        public DNMActorClick(DnmAIStateMachine target, bool isPress = true)
            : base(target.gameObject, isPress)
        {
            this.target = target;

            GameObject actor = target.gameObject;
            GameObject prefab = Resources.Load<GameObject>("Tutorial/TutorialFinger");
            finger = TutorialManager.Instance.AddTutorialChild(prefab);

            Vector3 startPos = TutorialManager.GetPositionAtTutorial(actor);
            // The finger starts 200 units above the actor in tutorial space and moves downward
            // toward it.
            startPos.y += 200f;
            Transform tr = finger.transform;
            tr.localPosition = startPos;
         
            MotionCursor cursor = finger.AddComponent<MotionCursor>();
            cursor.Direction = MotionCursor.MoveDirection.DOWN;
            cursor.playMotion();

            // Direction updating stays off while this step waits, and only Clean switches it back
            // on.
            target.m_Behaviour.m_Behaviour.m_bUpdateDir = false;
        }

        protected override void Clean()
        {
            if (finger != null)
            {
                NGUITools.Destroy(finger);
            }

            target.m_Behaviour.m_Behaviour.m_bUpdateDir = true;
            base.Clean();
        }
    }

    /// <summary>
    /// 移動至移動範圍
    /// </summary>
    public class DNMActorMoveTo : UpdateOperation
    {
        DnmAIStateMachine target;
        Transform cachedTrans;
        Vector3 prevPos;
        Vector3 moveTo;
        float radius;
        GameObject areaArrow;
        GameObject targetArrow;
        GameObject finger;

        public DNMActorMoveTo(DnmAIStateMachine target, Vector3 moveTo, float radius)
            : base(-1f)
        {
            this.target = target;
            this.cachedTrans = target.transform;
            this.moveTo = moveTo;
            this.radius = radius;

            // 提示箭頭
            GameObject arrowPrefab = Resources.Load<GameObject>("Tutorial/TutorialArrow");
            GameObject fingerPrefab = Resources.Load<GameObject>("Tutorial/TutorialFinger");
            Vector3 startPos = TutorialManager.GetPositionAtTutorial(target.gameObject);
            // The target point is converted using the actor's layer, so both points share the
            // tutorial's coordinate space.
            Vector3 arrawWorldPos = TutorialManager.GetPositionAtTutorial(target.gameObject.layer, moveTo);

            areaArrow = TutorialManager.Instance.AddTutorialChild(arrowPrefab);
            Vector3 areaArrowPos = arrawWorldPos;
            areaArrowPos.y += 60;
            areaArrow.transform.localPosition = areaArrowPos;            

            TweenY tweenY = TweenY.Begin(areaArrow, 1f, areaArrowPos.y + 20f);
            tweenY.style = UITweener.Style.PingPong;

            // 手指
            finger = TutorialManager.Instance.AddTutorialChild(fingerPrefab);
            // Both points drop by 40, and the angle is taken from start minus target. A target 100
            // units to the right gives (-100, 0), which is 180 degrees.
            startPos.y -= 40;
            arrawWorldPos.y -= 40;
            float diff_y = startPos.y - arrawWorldPos.y;
            float diff_x = startPos.x - arrawWorldPos.x;
            float angle = Mathf.Atan2(diff_y, diff_x) * Mathf.Rad2Deg;
            Transform tr = finger.transform;
            tr.localPosition = startPos;
            tr.localEulerAngles = new Vector3(0, 0, angle);

            FingerController fc = finger.AddComponent<FingerController>();
            fc.moveTo = arrawWorldPos;

            // 顯示移動範圍
            TutorialUtility.EnableCreature(target.MyCreature.ID, true);
            TutorialUtility.ShowMoveableArea(target, moveTo, radius);
            // Seeding prevPos with the current position means the first update sees no movement.
            prevPos = target.transform.localPosition;
        }

        protected override void Clean()
        {
            if (areaArrow != null)
            {
                NGUITools.Destroy(areaArrow);
            }

            if (finger != null)
            {
                NGUITools.Destroy(finger);
            }

            // OnUpdate may have left the UI blocked while the actor moved, so Clean unblocks it.
            TutorialManager.Instance.IsBlockUI = false;
            TutorialUtility.HideMoveableArea(target);
            base.Clean();
        }

        protected override void OnUpdate()
        {
            Vector3 now = cachedTrans.localPosition;
            // Movement is compared frame to frame, and the distance is checked only once the actor
            // has stopped, so passing through the circle does not finish the step.
            if (!now.Equals(prevPos))
            {
                // 使用者在移動中
                TutorialManager.Instance.IsBlockUI = true;
            }
            else
            {
                float distance = Vector3.Distance(now, moveTo);
                // With a radius of 50, stopping 40 units from moveTo finishes the step, while
                // stopping 80 units away unblocks the UI and keeps waiting.
                if (distance <= radius)
                {
                    // 已經進入目的地的範圍了
                    Done();
                }
                else
                {
                    // 單存在移動中，佔存在移動範圍，並不代表使用者不配合
                    TutorialManager.Instance.IsBlockUI = false;
                }
            }

            prevPos = now;
        }
    }

    /// <summary>
    /// 使用者需在任意點點擊畫面，例如步驟剛開始教學，或說明一些事件
    /// </summary>
    public class DNMClickAny : UpdateOperation
    {
        float clickDelay = 1.5f;
        float timeLeft;       
        bool lastPressed;
        bool useMask;
        DNMTutorialTip tutorialTip;

        public DNMClickAny(int tutorialTextID, Vector3 pos, bool useMask = true)
            : base(-1f)
        {
            this.useMask = useMask;
            this.timeLeft = 0f;
            // The table's delay replaces the 1.5 default.
            this.clickDelay = ConstDataUtil.GetFVariable("TEACH_DELAY1");

            if (useMask)
                TutorialManager.Instance.ShowMask();

            TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(tutorialTextID), pos);
            // OnUpdate needs the current tip to be a DNMTutorialTip, and this cast gives null
            // otherwise.
            tutorialTip = TutorialManager.Instance.TutorialTip as DNMTutorialTip;
        }

        protected override void Clean()
        {
            TutorialManager.Instance.HideTip();

            if (useMask)
                TutorialManager.Instance.HideMask();

            base.Clean();
        }

        protected override void OnUpdate()
        {
            //箭頭還沒出現，累積時間讓箭頭出現
            if (tutorialTip.clickMark.activeSelf == false)
            {
                // Each update adds the fixed time step, whatever the real length of the frame.
                timeLeft += Time.fixedDeltaTime;
                if (timeLeft >= clickDelay)
                {
                    tutorialTip.ShowClickMark();
                }
            }
            //箭頭已經出現，偵測clickany
            else
            {
                //檢查玩家有無按下滑鼠
                bool pressed = Input.GetMouseButton(0);

                //前一次按住而目前沒有按住，等於放開滑鼠
                if (lastPressed && !pressed)
                {
                    // A press followed by a release finishes the step, and a button already held
                    // when the mark appears finishes it on release.
                    Done();
                }
                else
                {
                    lastPressed = pressed;
                }
            }
        }
    }
}
