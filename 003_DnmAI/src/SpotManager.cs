/*
 * Gives lazy access to a SpotManager in the scene, found by type on first use and cached.
 */
using UnityEngine;

public class SpotManager : PopupIconManager {
    private static SpotManager instance = null;
    public static SpotManager Instance
    {
        get
        {
            if (instance == null)
			{
                instance = (SpotManager)FindObjectOfType(typeof(SpotManager));
			}
			return instance;
        }
    }
}
