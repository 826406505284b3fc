/*
 * Counts frames in windows of about one second since level load and draws the last finished
 * window's count as an on-screen label.
 */
using UnityEngine;

public class DisplayFPS : MonoBehaviour
{

    private float timeA;
    public int fps = 0;
    public int lastFPS;
    public GUIStyle textStyle;
	
	void Start()
	{
        timeA = Time.timeSinceLevelLoad;
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Time.timeSinceLevelLoad - timeA <= 1)
        {
            fps++;
        }
        else
        {
            // Adds one for the frame that closes the window, which this branch does not count in
            // fps.
            lastFPS = fps + 1;
            timeA = Time.timeSinceLevelLoad;
            fps = 0;

        } 
    }

    void OnGUI()
    {
        GUI.Label(new Rect(900, 5, 30, 30), "FPS: " + lastFPS, textStyle);
    }
}
