/*
 * Holds the chosen scene id statically; a click or DoCmd loads the next build-index scene.
 */
using UnityEngine;

public class SelectScene : MonoBehaviour {

	public static int m_nSceneID;

	void Start () 
	{	
		
	}
	
	public static void DoCmd()
	{
		Application.LoadLevel(Application.loadedLevel+1);
	}
    void OnClick()
    {
        DoCmd();
    }
}
