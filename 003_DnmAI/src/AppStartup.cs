using UnityEngine;

public class AppStartup : MonoBehaviour {
    /// <summary>
    /// Loads build index 1 as soon as this component starts.
    /// </summary>
    void Start() {
        // Load your first scene
        Application.LoadLevel(1);
    }
}
