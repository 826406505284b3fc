/*
 * Keeps a serialized counter that the inspector's Update menu raises by one.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class AssetVersion : MonoBehaviour {
    [SerializeField]
    private int version;

    [ContextMenu("Update")]
    private void UpdateVersion()
    {
        version++;
    }
}
