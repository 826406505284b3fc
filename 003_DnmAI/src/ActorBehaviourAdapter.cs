/*
 * Wraps an Actor3DBehaviour held in m_Behaviour and gives the AI states its position, movement,
 * collider, health, life bar, effect and command calls, mostly by forwarding each call unchanged.
 * SetBehaviour must run before any forwarding member is used, because only the life bar and
 * animation queries check m_Behaviour for null. The adapter adds logic of its own in three places:
 * it caps move speed, it splits a damage number into several popup texts, and it clears click,
 * press and drag listeners itself.
 */
using UnityEngine;

public class ActorBehaviourAdapter
{
    public Actor3DBehaviour m_Behaviour;
    public CharacterSpriteAnimation characterSpriteAnimation;

    /// <summary>
    /// Returned by FaceDirection; starts as Right.
    /// </summary>
    protected ActorDir faceDirection = ActorDir.Right;

    public long ActorID
    {
        get
        {
            return m_Behaviour.ActorID;
        }
    }

    public float moveSpeed
    {
        get
        {
            return m_Behaviour.moveSpeed;
        }
        set
        {
            // A value above DnmFightModule's m_fMoveMaxSpeed is cut down to that maximum before it
            // is stored. With a maximum of 12, a request of 20 stores 12. Smaller values,
            // including zero and negatives, pass through unchanged.
            if (value > Singleton<DnmFightModule>.Instance.m_fMoveMaxSpeed)
            {
                value = Singleton<DnmFightModule>.Instance.m_fMoveMaxSpeed;
            }
            m_Behaviour.moveSpeed = value;
        }
    }

    public Vector3 CharacterCenterPos
    {
        get
        {
            return m_Behaviour.CharacterCenterPos;
        }
    }

    public bool IsMoving
    {
        get
        {
            return m_Behaviour.IsMoving;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            return m_Behaviour.CachedTransform;
        }
    }

    public Vector3 TarPos
    {
        get
        {
            return m_Behaviour.TarPos;
        }
    }

    public ActorDir FaceDirection
    {
        get
        {
            return faceDirection;
        }
        set
        {
            
        }
    }

    public ActorDir AttackerDirection
    {
        get;
        set;
    }

    public float ModelW
    {
        get
        {
            return m_Behaviour.ModelW;
        }
    }

    public bool ColliderEnable
    {
        get
        {
            return m_Behaviour.ColliderEnable;
        }
        set
        {
            m_Behaviour.ColliderEnable = value;
        }
    }

    public float ColliderH
    {
        get
        {
            return m_Behaviour.CollierH;
        }
        set
        {
            m_Behaviour.CollierH = value;
        }
    }

    public void SetBehaviour(Actor3DBehaviour Behaviour3D)
    {
        m_Behaviour = Behaviour3D;
    }

    public void UpdateDrag()
    {
        m_Behaviour.UpdateDrag();
    }

    public void SetListenEvent(GameObject ActorObj)
    {
        m_Behaviour.SetListenEvent(ActorObj);
    }

    public void RemoveListenEvent(GameObject ActorObj)
    {
        // Unlike SetListenEvent, this does not go through m_Behaviour. Assigning null to onClick,
        // onPress and onDrag on the object's UIEventListener drops every handler on those three
        // events, not only the ones SetListenEvent added.
        UIEventListener.Get(ActorObj).onClick = null;
        UIEventListener.Get(ActorObj).onPress = null;
        UIEventListener.Get(ActorObj).onDrag = null;
    }

    public void AddFX(UIAtlas fxAtlas)
    {
    }

    public void AddFX(GameObject fxPrefab, float fScale)
    {
        m_Behaviour.AddFX(fxPrefab, fScale);
    }

    public void RemoveFX(string fxName)
    {
        m_Behaviour.RemoveFX(fxName);
    }


    public void AddHP(string amount, Color hurtColor, int criticalType, bool isFirstHit, bool isCutIn = false, int nHitCount = 1)
    {
        // amount must be an integer string, or int.Parse throws. The parsed value feeds both the
        // per-hit split and the single ModifyHealth call at the end.
        int nHpValue = int.Parse(amount);
        if (nHitCount<=1)
        {
            // A single hit shows the amount string exactly as passed in.
            m_Behaviour.ShowHPText(amount, hurtColor, criticalType, isFirstHit, 1, isCutIn);
        }
        else
        {
            // Integer division splits the total across nHitCount popups, and the first popup also
            // gets the remainder, so the shown numbers add up to the total. "10" with 3 hits shows
            // 4, 3, 3, numbered 1 to 3. "-10" shows -4, -3, -3.
            for (int i=0; i<nHitCount; i++)
            {
                int nValue = nHpValue / nHitCount;
                if (i==0)
                {
                    nValue += nHpValue % nHitCount;
                }
                m_Behaviour.ShowHPText(nValue.ToString(), hurtColor, criticalType, isFirstHit, i+1, isCutIn);
            }
        }
       
        // Health changes once by the whole amount, however many popups were shown.
        m_Behaviour.ModifyHealth(nHpValue, isCutIn, true);
    }

    //设置血条启用
    public void SetEnable_LifeBar(bool bEnable)
    {
        // This method and Set_LifeBar_Mode do nothing when the behaviour or its life bar is
        // missing.
        if (m_Behaviour == null)
        {
            return;
        }
        if (m_Behaviour.m_LifeBar == null)
        {
            return;
        }
        m_Behaviour.m_LifeBar.SetActive(bEnable);
    }

    public void Set_LifeBar_Mode(VisibleMode eMode)
    {
        if (m_Behaviour == null)
        {
            return;
        }
        if (m_Behaviour.m_LifeBar == null)
        {
            return;
        }
        m_Behaviour.m_LifeBar.m_VisibleMode = eMode;
    }

    //刷新血条
    public void UpdateLifeBar()
    {
        m_Behaviour.UpdateLifeBar(true);
    }

    public UISpriteAnimation ShowFX(UIAtlas fxAtlas, float fxScale = 1, bool isProjectile = false)
    {
        return null;
    }

    public void ShowFX(GameObject fxPrefab, FxType eFxType, float fxScale = 1)
    {
        m_Behaviour.ShowFX(fxPrefab, eFxType, fxScale, false);
    }

    public void ShowHitFx(int nFx)
    {
        m_Behaviour.ShowHitFx(nFx);
    }

    public void ShowHit2Fx(int nFx)
    {
        m_Behaviour.ShowHit2Fx(nFx);
    }

    public void PlayFx(int nFxFullID, FxType eFxType, float fSize)
    {
        m_Behaviour.PlayFx(nFxFullID, eFxType, fSize);
    }

    public bool RemoveFx(int nFxFullID, FxType eFxType)
    {
        bool bRet =  m_Behaviour.RemoveFX(nFxFullID, eFxType);
        return bRet;
    }
    
    public bool RemoveCastingFx()
    {
        bool bRet = m_Behaviour.RemoveCastingFx();
        return bRet;
    }

    public void OnActorClick(GameObject ActorObj)
    {
        // A null object is ignored here instead of being passed on to the behaviour.
        if (ActorObj == null)
        {
            return;
        }
        m_Behaviour.OnActorClick(ActorObj);
    }

    public void NotifyFocusToAnother()
    {
        m_Behaviour.NotifyFocusToAnother();
    }

    public void SetShadowParent(GameObject GameObj, float fScaleDelay)
    {
        m_Behaviour.SetShadowParent(GameObj,fScaleDelay);
    }

    public void DoCmd(ActorAICommand command)
    {
        m_Behaviour.DoCommand(command);
    }

    public void SetAllActSpeed(float fSpeed)
    {
        m_Behaviour.actorAnimationController.SetAllAnimationSpeed(fSpeed);
    }

    /// <summary>
    /// 动画是否正在播放
    /// </summary>
    /// <param name="animationType"></param>
    /// <returns></returns>
    public bool AnimationIsPlayIng(ActorAnimation animationType)
    {
        // Returns false instead of throwing when no behaviour or animation controller is attached,
        // so that case looks the same as an animation that is not playing.
        if (m_Behaviour == null)
        {
            return false;
        }
        if (m_Behaviour.actorAnimationController == null)
        {
            return false;
        }
        bool bPlayIng = m_Behaviour.actorAnimationController.IsPlayIng(animationType);
        return bPlayIng;
    }
}
