/*
 * Lets the player drag the rabbit onto one of three door buttons in the treasure hunt. Drag start,
 * move and release swap the rabbit's sprite and report to parent objects through
 * SendMessageUpwards. It sends RabbitHover while moving and RabbitDropRelease on a hit, then
 * RabbitHunt with the door index once the fly-in tween ends. A static drag flag and
 * TreasureHuntControl.ms_bPlayRabbitAnimation together block a new drag until the previous one has
 * finished.
 */
using UnityEngine;

public class TreasureRabbitDragDrop : UIDragDropItem
{
    //点击的门图片
    protected int m_iChoosed = -1;

    protected TreasureRabbitDragDrop() : base() { }

    //动画中为false
    private static bool ms_bRabbitDraging = false;
    /// <summary>
    /// 开始拖，改变兔子状态
    /// </summary>
    protected override void OnDragDropStart()
    {
        if (ms_bRabbitDraging || TreasureHuntControl.ms_bPlayRabbitAnimation)
        {
            return;
        }

        UISprite rabbitSprite = this.GetComponent<UISprite>();
        if (rabbitSprite)
        {
            rabbitSprite.spriteName = "U_MAIN_050_CHR_02";
        }

        base.OnDragDropStart();
        ms_bRabbitDraging = true;
    }

    /// <summary>
    /// 拖动：通知上层兔子当前位置
    /// </summary>
    /// <param name="delta"></param>
    protected override void OnDragDropMove(Vector3 delta)
    {
        base.OnDragDropMove(delta);

        base.SendMessageUpwards("RabbitHover", this.gameObject.transform.localPosition);
    }

    /// <summary>
    /// 拖动兔子到指定位置
    /// </summary>
    /// <param name="surface">指定的位置</param>
    protected override void OnDragDropRelease(GameObject surface)
    {
        int iSelected = -1;
        ms_bRabbitDraging = false;

        if (surface != null)
        {
            // The drop target is recognised only by its object name; any other surface counts as a
            // miss.
            if (surface.name == "InstanceButton0")
            {
                iSelected = 0;
            }
            else if (surface.name == "InstanceButton1")
            {
                iSelected = 1;
            }
            else if (surface.name == "InstanceButton2")
            {
                iSelected = 2;
            }
        }

        UISprite rabbitSprite = this.GetComponent<UISprite>();

        if (iSelected >= 0)
        {
            m_iChoosed = iSelected;

            if (rabbitSprite)
            {
                rabbitSprite.spriteName = "U_MAIN_050_CHR_03";
            }

            // Set before the tweens start so that no new drag can begin while the rabbit flies to
            // the door.
            TreasureHuntControl.ms_bPlayRabbitAnimation = true;

            base.SendMessageUpwards("RabbitDropRelease");

            // 动画：
            TweenPosition tween = TweenPosition.Begin(this.gameObject, 1, TreasureHuntControl.InstanceDoorPos[iSelected]);
            EventDelegate.Set(tween.onFinished, OnGoToDoorFinish);

            TweenScale.Begin(this.gameObject, 1, new Vector3(0.1f, 0.1f, 0.1f));

            Quaternion rt = this.gameObject.transform.localRotation;
            // Adds 359 degrees rather than 360, because a full turn gives the same rotation and
            // the tween would not spin at all.
            rt.eulerAngles = new Vector3(rt.eulerAngles.x, rt.eulerAngles.y, rt.eulerAngles.z + 359);
            TweenRotation tweenRotation = TweenRotation.Begin(this.gameObject, 0.5f, rt);
            tweenRotation.delay = 0.5f;
        }
        else
        {
            if (rabbitSprite)
            {
                rabbitSprite.spriteName = "U_MAIN_050_CHR_01";
            }

            m_iChoosed = -1;

            base.OnDragDropRelease(surface);
        }
    }

    /// <summary>
    /// 拖动兔子达到指定动画后，抽奖
    /// </summary>
    public void OnGoToDoorFinish()
    {
        TreasureHuntControl.ms_bPlayRabbitAnimation = false;

        base.SendMessageUpwards("RabbitHunt", m_iChoosed);

        // UITweener.current is the position tween that fired, so this destroys the rabbit object
        // itself.
        GameObject.Destroy(UITweener.current.gameObject);

        ms_bRabbitDraging = false;
    }
}
