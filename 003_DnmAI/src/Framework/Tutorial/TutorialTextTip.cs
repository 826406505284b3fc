using Galnevia.Tutorial;
using UnityEngine;

/// <summary>
/// Tip that shows its data as text and stands beside its target, on the side with the most room.
/// </summary>
public class TutorialTextTip : TutorialTipBase
{
	public UILabel textLabel;

	/// <summary>Space between the tip and its target.</summary>
	public int gap = 10;

	public override void OnShow(object data, Transform target)
	{
		if (textLabel != null)
			textLabel.text = data != null ? data.ToString() : string.Empty;
		if (target != null)
			transform.localPosition = TutorialTools.CalculateTipPosition(transform, target, gap);
	}
}
