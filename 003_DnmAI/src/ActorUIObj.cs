/*
 * Holds the NGUI objects of one actor slot (icons, effects, colliders, tweens and HP bars) and
 * changes them when outside code calls its methods. Most methods check their target objects for
 * null first and return quietly, so a slot with some references unassigned still works. The caller
 * turns the press and drop effects on and off. Each drop restarts its tweens from the beginning,
 * and the end of the background alpha tween hides the drop effect through OnDropFinish. HP updates
 * clamp the ratio, set the main bar at once and tween the damage bar down after it. The
 * highlighted-skill state belongs to SpSkillViewValue, which this class only calls.
 */
using UnityEngine;

public class ActorUIObj
{
    public long m_n64ActorID = 0;// 英雄的唯一ID
    [HideInInspector]
    public GameObject m_RootNodeObj = null;
    [HideInInspector]
    public Transform m_RootTrans = null;
    public Transform m_PressOnFxTrans = null;
    public UISpriteBtn m_ActorSpriteBtn = null;
    public UISpriteBtn m_SkillSpriteBtn = null;
    public SpSkillViewValue m_SpSkillData = null;//这个Actor的高亮技能数据    
    public GameObject m_ActorBgFocus = null;
    public GameObject m_ActorFinger = null;//"V"形的手势选中框
    public GameObject m_ActorFront = null;
    public GameObject m_DragOverSkillFx = null;//按住英雄, 滑动到技能上,
    public GameObject m_DropSkillFx = null;//按住, 滑动到技能上, 抬起手
    public GameObject m_PressOnActorFx = null;
    public GameObject m_DragTipFx = null;//音符和皮诺曹的滑屏箭头

    public GameObject m_SilenceObj = null;//沉默图标特效

    public UISlider m_UI_HP_BAR = null;//血量条
    public UISlider m_UI_HP_BAR_Damage = null;//掉血时的下坠的血量条

    public GameObject m_SkillChargeBar = null;// 大招积攒能量槽
    public GameObject m_SkillEmptyBg = null;// 大招槽背景

    public Collider m_ColliderActor = null;// 英雄的碰撞检测
    public Collider m_ColliderSkill = null;// 技能的碰撞检测

    // Tween组件    
    public TweenFill m_TwFillSlotCD = null;
    public TweenFill m_TwFillSpCD = null;
    public TweenAlpha m_TwAlphaPanel = null;
    
    public TweenPosition m_TwPos = null;    
    public TweenAlpha m_TwAlphaDrop = null;
    public TweenAlpha m_TwAlphaBG = null;
    public TweenScale m_TwScaleDrop = null;

    public TweenSlider m_TwSliderDamageBar = null;

    [HideInInspector]
    public Vector3 m_vInitPos;
    [HideInInspector]
    public int m_nInitIndex;
    [HideInInspector]
    public bool m_bInitActive = false;

    /// <summary>
    /// Passes the arguments unchanged to SetICON; an unassigned button, a null array or an empty
    /// array leaves the icon as it is.
    /// </summary>
    public void SetActorIcon(params object[] values)
    {
        if(m_ActorSpriteBtn == null)
        {
            return;
        }
        if(values == null)
        {
            return;
        }
        if(values.Length <= 0)
        {
            return;
        }
        m_ActorSpriteBtn.SetICON(values);
    }

    public void SetSkillIcon(params object[] values)
    {
        if (m_SkillSpriteBtn == null)
        {
            return;
        }
        if (values == null)
        {
            return;
        }
        if (values.Length <= 0)
        {
            return;
        }
        m_SkillSpriteBtn.SetICON(values);
    }

    public void SetActive(bool bEnable)
    {
        if (m_RootNodeObj == null)
        {
            return;
        }
        NGUITools.SetActive(m_RootNodeObj, bEnable);
    }

    public void SetFxDragOver(bool bShow)
    {
        if (m_DragOverSkillFx == null)
        {
            return;
        }
        NGUITools.SetActive(m_DragOverSkillFx, bShow);
    }

    //按下英雄时特效
    public void SetFxPressOn(bool bShow)
    {
        if (m_PressOnActorFx == null)
        {
            return;
        }
        // Move the effect onto the actor icon only when the effect is just being shown, or when it
        // is already shown but the current touch has not started a press. Other repeated shows
        // keep the effect where it is.
        bool bSetPos = false;
        if (bShow == true)
        {
            if (NGUITools.GetActive(m_PressOnActorFx) == false)
            {
                bSetPos = true;
            }
            else
            {
                if (UICamera.currentTouch != null
                       && UICamera.currentTouch.pressStarted == false
                    )
                {
                    bSetPos = true;
                }
            }
        }        

        // The effect is switched before it is moved, so the position is set on the object just
        // activated.
        NGUITools.SetActive(m_PressOnActorFx, bShow);
        if (bSetPos && m_ActorSpriteBtn != null && m_PressOnFxTrans != null)
        {
            m_PressOnFxTrans.localPosition = m_ActorSpriteBtn.m_DnmIcon.gameObject.transform.localPosition;
        }

        //按下时, 抬起的音符拖尾UI隐藏
        if (bShow == false)
        {
            // Releasing the press also hides the drag-tip arrow effect.
            NGUITools.SetActive(m_DragTipFx, false);
        }
    }

    // 松手施放技能时特效
    public void SetFxDrop(bool bShow)
    {
        if (m_TwAlphaDrop != null)
        {
            // Ignoring time scale lets the drop tweens run even while game time is slowed or
            // paused.
            m_TwAlphaDrop.ignoreTimeScale = true;
            m_TwAlphaDrop.ResetToBeginning();
            m_TwAlphaDrop.PlayForward();
        }

        if (m_TwAlphaBG != null)
        {
            m_TwAlphaBG.ignoreTimeScale = true;
            m_TwAlphaBG.ResetToBeginning();
            m_TwAlphaBG.PlayForward();

            // The callback is added as one-shot, so it runs once when this tween finishes and then
            // removes itself; each drop registers a new one.
            EventDelegate.Add(m_TwAlphaBG.onFinished, OnDropFinish, true); 
        }

        if (m_TwScaleDrop != null)
        {
            m_TwScaleDrop.ignoreTimeScale = true;
            m_TwScaleDrop.ResetToBeginning();
            m_TwScaleDrop.PlayForward();
        }

        // The tweens restart whatever bShow is, and only the effect object's visibility follows
        // the flag.
        NGUITools.SetActive(m_DropSkillFx, bShow);
    }

    // 判断是否结束, 结束则关掉特效
    public void OnDropFinish()
    {
        // Called when the background alpha tween ends, so the drop effect lasts exactly as long as
        // that tween.
        NGUITools.SetActive(m_DropSkillFx, false);        
    }

    public void UpdateObj()
    {
        if(m_SpSkillData == null)
        {
            return;
        }

        // Lets the skill data advance its own state on each call and report whether its refresh
        // has finished.
        bool bRefreshEnd = m_SpSkillData.Update();
        if (bRefreshEnd == false)
        {
            return;
        }        
    }

    // 使用技能时, 往外Case高亮技能, 更新UI
    public void OnUseSkillUI()
    {        
       if(m_SpSkillData == null)
        {
            return;
        }
        // Spends the skill's current SP cost, then refreshes its UI so the new state shows.
        m_SpSkillData.OnUsed(m_SpSkillData.m_nCurActorSPCost);
        m_SpSkillData.UpdateUIState();        
    }

    public void OnUpdateHpBar(float fPerValue)
    {
        if(m_UI_HP_BAR == null)
        {
            return;
        }

        if(m_UI_HP_BAR_Damage == null)
        {
            return;
        }

        // Clamps the ratio into 0..1, for example 1.3 becomes 1.0 and -0.2 becomes 0.0.
        if(fPerValue <= 0.0f)
        {
            fPerValue = 0.0f;
        }

        if(fPerValue > 1.0f)
        {
            fPerValue = 1.0f;
        }
        if(m_TwSliderDamageBar != null && m_UI_HP_BAR_Damage != null)
        {
            // The damage bar slides from its current value to the new one over 0.5 seconds. For
            // example, 0.8 falls to 0.5 while the main bar jumps to 0.5 at once, so the lost
            // health shows as a falling strip.
            m_TwSliderDamageBar.from = m_UI_HP_BAR_Damage.value;
            m_TwSliderDamageBar.to = fPerValue;
            m_TwSliderDamageBar.duration = 0.5f;
            m_TwSliderDamageBar.ResetToBeginning();
            m_TwSliderDamageBar.PlayForward();            
        }
        if (m_UI_HP_BAR != null)
        {
            m_UI_HP_BAR.value = fPerValue;
        }        
    }
    
    
    
}
