/*
 * Throws an actor off the screen in a spinning arc and then drops it out of view. Awake creates a
 * child object under the DnmAI module to carry the thrown actor, and it measures the UI area in
 * virtual pixels. StartHurl reparents the actor under that carrier and starts a chain of four
 * position tweens; each tween's finish callback, OnTweenerFinish, starts the next one, while
 * Update spins the carrier. After the fourth leg, OnHurlFinish stops the spin, shows the group and
 * effect, and tweens the carrier downward. OnDropFinish then hides the carrier's children and
 * clears the actor so another throw can start.
 */
using UnityEngine;

/// <summary>
/// 角色投出丟棄選單功能
/// </summary>
public class HurlActorController : Singleton<HurlActorController>
{
    /// <summary>
    /// 角色飛出速度
    /// </summary>
    public float hurlSpeed = 40;
    /// <summary>
    /// 角色入物
    /// </summary>
    public GameObject hurlActorGroup;
    /// <summary>
    /// (Prefab)飛出的角色
    /// </summary>
    public GameObject tweenerObj;
    private Transform tweenerTransform;
    /// <summary>
    /// (Prefab)丟棄角色時特效
    /// </summary>
    public GameObject effect;

    private float rectWidth;
    private float rectHeight;
    private int hurlStage;
    private bool isFromLeft;


    private Actor3DBehaviour m_Actor3DBehaviour;
    private Vector3 m_vRotation;
    private GameObject m_RotationObj;
    private Transform m_RoObjTrans;
    private float m_fSec;
    private bool m_bStop = true;

    public void Awake()
    {
        m_RotationObj = NGUITools.AddChild(Singleton<DnmAI.DnmAIModule>.Instance.gameObject);
        m_RotationObj.name = "HurtObj";
        m_RoObjTrans = m_RotationObj.transform;

        // The created carrier replaces whatever was assigned to tweenerObj, so every tween below
        // acts on it.
        tweenerObj = m_RotationObj;
        tweenerTransform = m_RoObjTrans;

        float pixelSizeAdjustment = 1f;

        Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
        rectWidth  = cam.pixelRect.width;
        rectHeight = cam.pixelRect.height;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);

        if (root != null) pixelSizeAdjustment = root.pixelSizeAdjustment;

        // Camera pixel sizes are converted to the UIRoot's virtual height; a 1920 by 1080 view
        // with activeHeight 720 gives a scale of 0.667 and an area of 1280 by 720.
        if (pixelSizeAdjustment != 1f && rectHeight > 1)
        {
            float scale = root.activeHeight / rectHeight;
            rectWidth *= scale;
            rectHeight *= scale;
        }
    }

    /// <summary>
    /// 喚起丟棄功能
    /// </summary>
    public void StartHurl(Actor3DBehaviour actor)
    {
        if (actor == null) return;
        // Only one character can be thrown at a time; this reference is cleared when the drop
        // finishes, so calls made before then return early.
        if ( m_Actor3DBehaviour != null) return;

        actor.HideOther();
        m_bStop = false;
        m_Actor3DBehaviour = actor;
        // The spin starts from the actor's own local rotation.
        m_vRotation = m_Actor3DBehaviour.CachedTransform.localEulerAngles;

        Vector3 c = m_Actor3DBehaviour.CharacterCenterPos;
        Vector3 p = m_Actor3DBehaviour.CachedTransform.position;
        // The carrier sits at the actor's position but at its center height, so the spin pivots
        // around the character's middle.
        p.y = c.y;

        m_RoObjTrans.position = p;
        GameObject o = m_Actor3DBehaviour.CachedGameObject;
        m_Actor3DBehaviour.CachedTransform.parent = m_RoObjTrans;


        hurlStage = 0;
        // Stage is reset to 0 and advanced at once to 1, which starts the first leg.
        OnTweenerFinish();

        // The opening sound is skipped in fast-forward; the landing sound is not.
        if (!(Singleton<BattleUIController>.Instance.FastForward))
        {
            AudioClip audioClip = Singleton<ObjectPoolManager>.Instance.GetPrefab<AudioClip>("Broken_glass.Ado");
            if (audioClip != null) { DNMTools.PlaySound(audioClip); }
        }
    }

    public void Update()
    {
        if (!m_Actor3DBehaviour) return;

        if (m_bStop) { return; }

        m_fSec += Time.deltaTime;

        // At most one 10-degree step is taken per frame, once more than 0.01 s has gathered, and
        // the leftover time is dropped.
        if (m_fSec <= 0.01f) return;

        m_fSec = 0;

        m_vRotation.z += 10.0f;
        m_vRotation.z %= 360.0f;
        m_RoObjTrans.localEulerAngles = m_vRotation;
    }

    /// <summary>
    /// 角色方向更換TWEEN
    /// </summary>
    private void OnTweenRotationFinish()
    {
        Quaternion q = tweenerTransform.localRotation;
        q.eulerAngles = new Vector3(q.eulerAngles.x, q.eulerAngles.y, q.eulerAngles.z + 179);

        TweenRotation tween = TweenRotation.Begin(tweenerObj, 0.125f, q);
        EventDelegate.Add(tween.onFinished, OnTweenRotationFinish);
    }

    /// <summary>
    /// 角色飛出TWEEN
    /// </summary>
    private void OnTweenerFinish()
    {
        ++hurlStage;

        Vector3 targetPosition = Vector3.zero;

        // Legs go right to x 25, then up to y 20 at a random x, then left to x -20, then to (0,
        // 15, -40); only the first leg also scales the carrier up to 1.75 over one second.
        switch (hurlStage)
        {
            case 1:
                Vector3 viewPoint = Singleton<DnmAI.DnmAIModule>.Instance.m_PadCamera.ViewportToWorldPoint(new Vector3( Actor3DBehaviour.m_VwPadL , Actor3DBehaviour.m_VwPadU, -20));
                targetPosition = new Vector3(25, Random.Range(m_RoObjTrans.position.y, m_RoObjTrans.position.y + 5), 0);

                TweenScale tween = TweenScale.Begin(tweenerObj, 1, new Vector3(1.75f, 1.75f, 1.75f));
                tween.method = UITweener.Method.EaseIn;
                break;

            case 2:
                // With integer arguments, Random.Range returns an int from 0 to 9.
                float x = Random.Range(0, 10);
                float y = 20;
                targetPosition = new Vector3(x, y, -20);
                break;

            case 3:
                // The height is picked between 5 and 10 below the current height.
                targetPosition = new Vector3(-20, Random.Range(m_RoObjTrans.position.y - 5, m_RoObjTrans.position.y - 10), -25);
                break;

            case 4:
                targetPosition = new Vector3(0, 15, -40);
                break;
        }

        if (hurlStage <= 4)
        {
            float distance = Vector3.Distance(tweenerTransform.localPosition, targetPosition);
            // Duration shrinks as the leg grows: a 20-unit leg gives 10 / 20 = 0.5, times 0.65 =
            // 0.325 s, and a 40-unit leg gives 0.1625 s.
            float delayTime = 10 / distance;
            float duration = delayTime * 0.65f;

            TweenPosition tweenPostion = TweenPosition.Begin(tweenerObj, duration, targetPosition);
            EventDelegate.Add(tweenPostion.onFinished, OnTweenerFinish);

            if (hurlStage > 1)
            {
                // Every leg after the first shakes the camera.
                Singleton<CameraShakeController>.Instance.ShakeCamera(20);
            }
        }
        else if (hurlStage == 5)
        {
            OnHurlFinish();

            // Jumping to 6 means a later call to OnTweenerFinish lands on 7 and does nothing.
            hurlStage = 6;
        }
    }

    /// <summary>
    /// 角色摔落
    /// </summary>
    private void OnHurlFinish()
    {
        m_bStop = true;
        NGUITools.SetActive(hurlActorGroup, true);
        NGUITools.SetActive(effect, true);

        //將所有在hurlActor之上的tween設為不啟動
        UITweener[] tweener = tweenerObj.GetComponents<UITweener>();
        // Every tweener on the carrier is stopped before the fall tween begins, including the
        // scale tween.
        for (int i = 0; i < tweener.Length; i++)
        {
            tweener[i].enabled = false;
        }

        //角色掉落的TWEEN
        TweenPosition tweenPostion = TweenPosition.Begin(tweenerObj, 2, new Vector3(0, -rectHeight * 2, 0));
        tweenPostion.method = UITweener.Method.EaseIn;
        tweenPostion.delay = 0.5f;
        tweenPostion.steeperCurves = true;
        EventDelegate.Add(tweenPostion.onFinished, OnDropFinish, true);

        Singleton<CameraShakeController>.Instance.ShakeCamera(20);

        AudioClip audioClip = Singleton<ObjectPoolManager>.Instance.GetPrefab<AudioClip>("Broken_glass_poa.Ado");
        if (audioClip != null) { DNMTools.PlaySound(audioClip); }
    }

    /// <summary>
    /// 角色摔落TWEEN結束
    /// </summary>
    private void OnDropFinish()
    {
        // Hides every child of the carrier, including the thrown actor.
        foreach (Transform child in tweenerTransform)
        {
            NGUITools.SetActive(child.gameObject, false);
        }
        // Clearing the actor lets StartHurl run again and makes Update return early.
        m_Actor3DBehaviour = null;
    }
}
