/*
 * Smoothly zooms an orthographic camera and pans a transform between two states, driven by static
 * requests. ZoomIn and Revert set one-shot flags and move the shared UI root between layers 10 and
 * 8. The next Update turns each flag into new zoom and position targets and clears it. Every
 * frame, the camera size and transform position then ease toward those targets.
 */
using UnityEngine;


public class CameraController : MonoBehaviour
{
    public Transform m_Transform;
    public GameObject m_UIRootObj;
    public GameObject m_ActorRootObj;
    public static GameObject m_msUIRoot;
    public static bool m_bON;
    protected float Camera_ZoomTarget;
    protected float Camera_ZoomMinimum = 0.5f;
    protected float Camera_ZoomMaximum = 1f;

    protected float X;
    protected float Y;

    protected static bool m_bRevert;
    protected static bool m_bZoomIn;
    protected static int m_LayerUI = 8;
    protected static int m_LayerFinalGet = 10;
    private static float maxX = 600;
    private static float maxY = 155;

    private bool ignoreTimeScale = true;

    void Start()
    {
        // The zoom target starts at the current size, so nothing moves until a request arrives;
        // each instance registers its own UI root, so the last to start wins.
        Camera_ZoomTarget = camera.orthographicSize;
        SetUIRoot(m_UIRootObj);
    }

    /// <summary>
    /// Set UIRoot 
    /// </summary>
    public static void SetUIRoot(GameObject GameObj)
    {
        m_msUIRoot = GameObj;
    }

    /// <summary>
    /// 鏡頭操作　Camera UI 移動到最終動畫攝影機可視位置
    /// </summary>
    public static void ZoomIn(float fValue, float MaxX, float MaxY)
    {
        m_bZoomIn = true;

        // The bounds are static and shared, and Revert later subtracts the same values.
        maxX = MaxX;
        maxY = MaxY;

        NGUITools.SetLayer(m_msUIRoot, m_LayerFinalGet);
    }

    /// <summary>
    /// 鏡頭操作　Camera UI 移動回UI攝影機可視位置
    /// </summary>
    public static void Revert()
    {
        m_bRevert = true;
        NGUITools.SetLayer(m_msUIRoot, m_LayerUI);
    }
    void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        delta = 0.15f;
        if (m_bON)
        {
            // Setting m_bON from elsewhere asks for a Revert on the next frame.
            Revert();
            m_bON = false;
        }


        if (m_bRevert)
        {
            // Reverting adds 0.5 to the zoom target and caps it at 1.
            if ((Camera_ZoomTarget + 0.5f) >= 1f) 
            {
                Camera_ZoomTarget = 1f;
            }
            else
            {
                Camera_ZoomTarget = (Camera_ZoomTarget + 0.5f);
            }
            // With a positive bound, X drops by maxX but not below 0: X 600 with maxX 600 gives 0.
            if (maxX > 0)
            {
                if (X - maxX < 0)
                    X = 0;
                else
                    X = X - maxX;
            }
            else if (X - maxX > 0)
                X = 0;
            else
                X = X - maxX;

            if (maxY > 0)
            {
                if (Y - maxY < 0)
                    Y = 0;
                else
                    Y = Y - maxY;
            }
            else if (Y - maxY > 0)
                Y = 0;
            else
                Y = Y - maxY;
            m_bRevert = false;
        }
        
        if (m_bZoomIn)
        {
            // Zooming in subtracts 0.5 and floors at 0.5; it is handled after Revert, so if both
            // are set in one frame the zoom-in targets win.
            if (Camera_ZoomTarget - 0.5f < 0.5f)
            {
                Camera_ZoomTarget = 0.5f;
            }
            else
            {
                Camera_ZoomTarget = (Camera_ZoomTarget - 0.5f);
            }
            if (maxX > 0)
            {
                // With a positive bound, X grows by maxX but no higher than maxX: X 0 with maxX
                // 600 gives 600.
                if (X + maxX > maxX)
                    X = maxX;
                else
                    X = X + maxX;
            }
            else if (X + maxX < maxX)
                X = maxX;
            else
                X = X + maxX;

            if (maxY > 0)
            {
                if (Y + maxY > maxY)
                    Y = maxY;
                else
                    Y = Y + maxY;
            }
            else if (Y + maxY < maxY)
                Y = maxY;
            else
                Y = Y + maxY;
            m_bZoomIn = false;
        }

        // A factor of 0.15 covers 15% of the remaining gap each frame: size 1 toward 0.5 becomes
        // 0.925 after one frame.
        camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, Camera_ZoomTarget, delta);

        Vector3 vPos = m_Transform.localPosition;

        float x = Mathf.Lerp(vPos.x, X, delta);
        float y = Mathf.Lerp(vPos.y, Y, delta);

        // Only x and y ease toward the targets; z is kept.
        vPos.x = x;
        vPos.y = y;

        m_Transform.localPosition = vPos;
    }
}
