/*
 * Moves straight on to the next scene in build order when it starts. When mEnableGUI is set, OnGUI
 * draws a large-font form for a server address and a region, which are saved under the PlayerPrefs
 * keys IP_GM and REGION_GM. The form also has a button that clears the "download" file cache.
 */
using UnityEngine;


public class EnterIP : MonoBehaviour
{
    bool mEnableGUI;
    string mIP;
    string mRegion;

    void Start()
    {
        Application.LoadLevel(Application.loadedLevel + 1); 
        return;
    }

    void OnGUI()
    {
        if (!mEnableGUI)
        {
            return;
        }

        // These sizes are set on the shared GUI skin, so they also affect any other IMGUI drawn
        // with it.
        GUI.skin.textField.fontSize = 40;
        GUI.skin.label.fontSize = 40;
        GUI.skin.button.fontSize = 40;

        GUILayout.BeginVertical();
        mIP = GUILayout.TextField(mIP, GUILayout.MaxWidth(Screen.width), GUILayout.Height(200));

        GUILayout.BeginHorizontal();
        GUILayout.Label("地區：", GUILayout.Width(120));
        mRegion = GUILayout.TextField(mRegion);
        GUILayout.EndHorizontal();
                
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("登入", GUILayout.Width(200), GUILayout.Height(200)))
        {
            PlayerPrefs.SetString("IP_GM", mIP);
            PlayerPrefs.SetString("REGION_GM", mRegion);
            // The form is hidden before the level change so it stops drawing at once.
            mEnableGUI = false;

            Application.LoadLevel(Application.loadedLevel + 1);
        }
        if (GUILayout.Button("刪除Patch", GUILayout.Width(200), GUILayout.Height(200)))
        {
            FileCache fc = new FileCache("download");
            fc.Clean();
        }
        
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }
}
