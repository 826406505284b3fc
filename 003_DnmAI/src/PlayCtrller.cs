/*
 * Drives the on-screen feedback for touch moves. Awake caches transforms of objects assigned in
 * the scene. CreateNewMoveObj takes a marker and a line from the object pool, places them at the
 * drag target, fades the marker out, and animates the line's width and alpha through two
 * TimerValue components; the marker is returned to the pool when its fade finishes, and the line
 * when its alpha timer turns off. Static helpers show the drag tag, recolor the move path and
 * limit moves to a radius in teaching mode. TweenClickTargetEffect pops a click marker and hides
 * it after 0.8 seconds.
 */
using System;
using UnityEngine;
using DnmAI;

internal class PlayCtrller : Singleton<PlayCtrller>
{
    public GameObject m_PanelTouch;                  // 用來建立的panel
    public GameObject m_PrefabMoveTarget;           // Object for Effect
    public GameObject m_DragMoveTarget;
    public GameObject m_SelectActorObj;
    public AnimationCurve m_CurveFocusScale;
    public AnimationCurve m_SelAniCurve;
    public AnimationCurve m_LineCurve;

    public LineRenderer m_MoveLineRender;
    public GameObject m_PrefabMoveLine;
    public GameObject m_DragOnObj;
    [HideInInspector]
    public Transform m_MoveTargetTrans;
    [HideInInspector]
    public Transform m_DragTrans;

    public GameObject m_ClickTargetObject;
    private Transform m_ClickTargetTransform;
    private TweenScale m_ClickTargetTweener;
    public Int64 m_n64SelectID; // 4Byte->8Byte
    public Int64 m_n64MoveID;   // 4Byte->8Byte
    protected Transform m_PanelTouchTrans;
    /// <summary>
    /// CheckTeachMoveTo compares squared distances, so the default radius of 5 is used as 25.
    /// </summary>
    const float m_fTeacheMoveRadius = 5.0f;                     // 教學移動半徑
    public static float m_fTeachRadius = m_fTeacheMoveRadius;
    public static bool m_bTeachMode = false;                    // 教學移動
    public static Vector3 m_vTeachPos = new Vector3( 0, 0, 0 ); // 教學移動

    // 成員
    public void Awake()
    {
        // These three objects are dereferenced directly. Only the click target is allowed to be
        // missing, in which case its transform stays null and TweenClickTargetEffect does nothing.
        m_MoveTargetTrans = m_DragMoveTarget.transform;
        m_DragTrans = m_DragOnObj.transform;
        m_PanelTouchTrans = m_PanelTouch.transform;
        m_ClickTargetTransform = m_ClickTargetObject == null ? null : m_ClickTargetObject.transform;
    }
    public static void CreateNewMoveObj()
    {
        // The actor is found through m_n64MoveID. All actor checks happen before any object is
        // taken from the pool.
        DnmAIStateMachine pController = Singleton<DnmAI.DnmAIModule>.Instance.GetAIMachine( Singleton<PlayCtrller>.Instance.m_n64MoveID );
        if ( pController == null )
        {
            return;
        }
        if( pController.m_Behaviour == null )
        {
            return;
        }
        if ( pController.m_Behaviour.CachedTransform == null )
        {
            return;
        }
        GameObject MoveObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool( "MoveTarget" );
        if ( MoveObj == null )
        {
            return;
        }
        GameObject LineObj = Singleton<ObjectPoolManager>.Instance.GetNextAvailableInstanceFromPool( "MoveLine" );
        if ( LineObj == null )
        {
            return;
        }
        //---------------------------------------- 檢查ok開始
        // 設定parent
        MoveObj.transform.parent = Singleton<PlayCtrller>.Instance.m_PanelTouchTrans;
        NGUITools.SetActive( MoveObj, true );

        // MoveObj位置
        MoveObj.transform.localPosition = Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localPosition;
        MoveObj.transform.localRotation = Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localRotation;

        // Alpha
        TweenAlpha tw = MoveObj.GetComponent<TweenAlpha>();
        tw.enabled = true;
        // TweenAlpha.Begin fades to 0 over 0.5 seconds, and from is then forced to 1 so the fade
        // always starts opaque. When it finishes, OnMoveObjAlphaEnd returns the marker to the pool
        // through UITweener.current.
        tw = TweenAlpha.Begin( MoveObj, 0.5f, 0.0f );
        tw.from = 1.0f;
        EventDelegate.Add( tw.onFinished, OnMoveObjAlphaEnd );
        //---------------------------------------- 檢查ok結束


        //---------------------------------------- 檢查ok開始        
        // lineObj基本位置
        LineObj.transform.parent = Singleton<PlayCtrller>.Instance.m_PanelTouchTrans;
        // The line takes the touch panel's layer so that it renders alongside the panel's other
        // objects.
        LineObj.SetLayer( Singleton<PlayCtrller>.Instance.m_PanelTouch.layer );
        NGUITools.SetActive( LineObj, true );

        // lineObj位置
        LineObj.transform.localPosition = Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localPosition;
        LineObj.transform.localRotation = Singleton<PlayCtrller>.Instance.m_MoveTargetTrans.localRotation;

        // 取出兩個TimerValue
        LineRenderer l_Line = LineObj.GetComponent<LineRenderer>();
        TimerValue[] l_Timerval = LineObj.GetComponents<TimerValue>();

        // 兩點設定
        Vector3 vEndPos = MoveObj.transform.localPosition;
        // The line runs from the actor's current local position to the marker, both taken in local
        // coordinates.
        Vector3 vBeginPos = pController.m_Behaviour.CachedTransform.localPosition;

        // TwScale的顏色和邊
        l_Line.enabled = true;
        l_Line.SetPosition( 0, vBeginPos );
        l_Line.SetPosition( 1, vEndPos );
        l_Line.SetWidth( 0.5f, 0.5f );
        l_Line.SetColors( Color.red, Color.red );

        //在VIEW第一滿後會縮, 在縮一滿後會消失
        l_Timerval[0].OnNotifyUpdate = OnNotifyLineTwScale;
        l_Timerval[0].enabled = true;
        l_Timerval[0].m_AddOnceSec = 0.1f;  //   10FPS
        l_Timerval[0].m_Add = 0.2f;         //   10FPS
        l_Timerval[0].m_Value = 0.5f;       //   10FPS
        l_Timerval[0].m_MaxValue = 1.2f;    //   10FPS
        l_Timerval[0].m_GameObj = LineObj;
        l_Timerval[0].TurnON();

        // Timer 1 drives the fade. It starts at 0 and adds 0.2 every 0.05 seconds toward 1.
        // OnNotifyLineTwAlpha turns each value into alpha 1 − value, and OnNotifyLineOff returns
        // the line to the pool when the timer turns off.
        l_Timerval[1].OnNotifyUpdate = OnNotifyLineTwAlpha;
        l_Timerval[1].OnNotifyOFF = OnNotifyLineOff;
        l_Timerval[1].enabled = true;
        l_Timerval[1].m_AddOnceSec = 0.05f;   //   10FPS
        l_Timerval[1].m_Add = 0.2f;           //   10FPS
        l_Timerval[1].m_Value = 0.0f;         //   10FPS
        l_Timerval[1].m_MaxValue = 1.0f;      //   10FPS
        l_Timerval[1].m_GameObj = LineObj;
        l_Timerval[1].TurnON();
        //---------------------------------------- 檢查ok結束
    }
    public static void MoveLineTweenScale()
    {
        LineRenderer l_Line = Singleton<PlayCtrller>.Instance.m_MoveLineRender;
        TimerValue[] l_Timerval = l_Line.GetComponents<TimerValue>();
        // This reuses the persistent move-path line with a higher maximum of 1.55. m_Value is not
        // set here, so growth continues from the timer's current value.
        l_Timerval[0].OnNotifyUpdate = OnNotifyLineTwScale;
        l_Timerval[0].enabled = true;
        l_Timerval[0].m_AddOnceSec = 0.1f;    //   10FPS
        l_Timerval[0].m_Add = 0.2f;           //   10FPS
        l_Timerval[0].m_MaxValue = 1.55f;     //   10FPS
        l_Timerval[0].TurnON();
    }
    // 回呼事件
    public static void OnMoveObjAlphaEnd()
    {
        Singleton<ObjectPoolManager>.Instance.RetrieveObject(UITweener.current.gameObject);
    }
    public static void OnNotifyLineTwScale( GameObject GameObj, float fValue )
    {
        LineRenderer l_Line = GameObj.GetComponent<LineRenderer>();
        l_Line.SetWidth( fValue, fValue );
    }
    public static void OnNotifyLineTwAlpha( GameObject GameObj, float fValue )
    {
        LineRenderer l_Line = GameObj.GetComponent<LineRenderer>();
        // Example: a value of 0.4 gives alpha 0.6. Values above 1 would make alpha negative, so it
        // is clamped to 0.
        float fAlpha = 1.0f - fValue;
        if ( fAlpha < 0 )
        {
            fAlpha = 0;
        }
        Color rgbaSel = new Color( 1.0f, 0.0f, 0.0f, fAlpha );

        l_Line.SetColors( rgbaSel, rgbaSel );
    }
    public static void OnNotifyLineOff( GameObject GameObj )
    {
        Singleton<ObjectPoolManager>.Instance.RetrieveObject( GameObj );
    }
    public static void MovePathColor( Color rgba )
    {
        Singleton<PlayCtrller>.Instance.m_MoveLineRender.SetColors( rgba, rgba );
    }
    public void AddTwScaleForFocus( GameObject actorObj )
    {
        // Each call adds another TweenScale to the actor. It is left disabled so it does not play
        // until enabled, and it scales from 1 to 1.25 over 0.1 seconds.
        TweenScale tw = actorObj.AddComponent<TweenScale>();
        tw.animationCurve = m_CurveFocusScale;
        tw.duration = 0.1f;
        tw.from = Vector3.one;
        tw.to = 1.25f * Vector3.one;
        tw.method = UITweener.Method.Linear;
        tw.style = UITweener.Style.Once;
        tw.ignoreTimeScale = false;
        tw.enabled = false;
    }
    public static void DragOnTag( bool bShow, Vector3 vPos )
    {
        NGUITools.SetActive( Singleton<PlayCtrller>.Instance.m_DragOnObj, bShow );
        if ( bShow )
        {
            // The tag is lifted 3 units in y and pulled 5 units toward negative z, the same offset
            // the click marker uses.
            vPos.y += 3.0f;
            vPos.z -= 5.0f;
            Singleton<PlayCtrller>.Instance.m_DragTrans.localPosition = vPos;
        }
    }
    public static bool CheckTeachMoveTo( Vector3 vMoveToPos )
    {
        if ( m_bTeachMode == false )
        {
            return true;
        }
        // Squared distances avoid a square root. Example: a target 4 units from m_vTeachPos gives
        // 16, which is within 25 and allowed; 6 units gives 36, which is refused. Outside teaching
        // mode every move is allowed.
        float nSqrt = Vector3.SqrMagnitude( vMoveToPos - m_vTeachPos );
        float nConst = m_fTeachRadius * m_fTeachRadius;
        if ( nConst >= nSqrt )
        {
            return true;
        }
        return false;
    }
    public void TweenClickTargetEffect( Vector3 position )
    {
        if ( m_ClickTargetObject == null || m_ClickTargetTransform == null )
        {
            return;
        }
        if ( m_ClickTargetTweener != null )
        {
            // A tween that is still running is reset to its start before Begin, so repeated clicks
            // restart the pop.
            m_ClickTargetTweener.ResetToBeginning();
        }
        m_ClickTargetTweener = TweenScale.Begin( m_ClickTargetObject, 0.3f, new Vector3( 0.7f, 0.7f, 0.7f ) );
        position.y += 3.0f;
        position.z -= 5.0f;
        m_ClickTargetTransform.localPosition = position;
        m_ClickTargetObject.SetActive( true );
        // Invoke finds the method by its name string, so renaming OnClickTargetEnd requires
        // changing this string too. The marker hides 0.8 seconds after the click.
        Invoke( "OnClickTargetEnd", 0.8f );
    }
    private void OnTweenClickTargetFinish()
    {
        m_ClickTargetTweener.ResetToBeginning();
        m_ClickTargetObject.SetActive( false );
    }
    private void OnClickTargetEnd()
    {
        NGUITools.SetActive( m_ClickTargetObject, false );
    }
}
