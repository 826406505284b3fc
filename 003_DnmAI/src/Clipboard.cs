/*
 * Copies a string to the system clipboard through a Java plugin on Android; on every other
 * platform the call does nothing.
 */
using UnityEngine;

public class Clipboard : MonoBehaviour
{
    public static void ExportString(string exportData)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass test = new AndroidJavaClass("com.galnevia.ClipboardPlugin.Clipboard");
            test.CallStatic("SetCopyBufferString", exportData);
        }
    }
}
