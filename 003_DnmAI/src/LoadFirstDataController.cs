/*
 * Holds only a label reference for showing loading status text.
 */
using UnityEngine;

public class LoadFirstDataController : MonoBehaviour {
    public UILabel StatusLabel;
}
