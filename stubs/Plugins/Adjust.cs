// Stand-in for the Adjust attribution plug-in's entry class (com.adjust.sdk.Adjust, with the
// game's own event helpers); its enums stand in 003_DnmAI/src/com/adjust/sdk. Nothing is sent;
// each event is written to the log.
using UnityEngine;

namespace com.adjust.sdk
{
	public class Adjust : MonoBehaviour
	{
		public static void eventLVUP(int prevLevel, int level)
		{
			Debug.Log(string.Format("Adjust level up {0} -> {1}", prevLevel, level));
		}

		public static void eventStage(int achievementId)
		{
			Debug.Log("Adjust stage " + achievementId);
		}

		public static void revenueDiamond(int oldDiamond, int newDiamond)
		{
			Debug.Log(string.Format("Adjust revenue diamond {0} -> {1}", oldDiamond, newDiamond));
		}
	}
}
