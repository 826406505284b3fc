/*
 * Drives the world tree energy slider. Level marks along it light up as the value passes their
 * levels, and a max-level mark fades in at the top level. Each progress change tweens the slider
 * while flashing the fill white, then fades the fill back to its original color. Hit adds to the
 * last target value so gains can be applied in steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldTreeEnergyBar : MonoBehaviour
{
	private const int PHASE_FROM = 2;
	private const int PHASE_TO = 5;

	public GameObject levelMarkPrefab;
	public UISlider energySlider;

	public GameObject levelContainer;

	public UIWidget maxLevelMark;
	public UIWidget energyMark;
	public UITweener energyMarkEffect;

	private UITexture levelMaxHighline;

	private List<EnergyLevelController> levelMarks;

	private IOperation sliderEffect;

	private Color defaultColor = new Color (0.5F, 0.5F, 0.5F, 0.5F);

	private float progressVal;

	private void Awake ()
	{
		energySlider.value = 0;
		EventDelegate.Add (energySlider.onChange, EnergyChangeHandler);

		levelMarks = new List<EnergyLevelController> ();

		var phase = ModuleBase<WorldTreeModule>.Instance.ListEnergyPhase (PHASE_FROM, PHASE_TO);
		var width = energySlider.foregroundWidget.width;

		// Mark i stands for phase i + PHASE_FROM and sits at width * phase[i]; a phase of 0.25 on
		// a 400-wide fill goes to x = 100. Creation stops at the first failed mark, so levelMarks
		// may be shorter than the phase list.
		for (int i = 0, cnt = phase.Count; i < cnt; i++) {
			var obj = NGUITools.AddChild (levelContainer, levelMarkPrefab);
			if (obj == null) {
				break;
			}
			var marker = obj.GetComponent<EnergyLevelController> ();
			if (marker == null) {
				NGUITools.Destroy (obj);
				break;
			}
			levelMarks.Add (marker);
			var x = width * phase [i];

			obj.transform.localPosition = new Vector3 (x, 0, 0);
			marker.Show (i + PHASE_FROM);
		}

		if (energySlider.foregroundWidget != null) {
			defaultColor = energySlider.foregroundWidget.color;
		}
	}

	public void ShowEnergyMarkHighline ()
	{
		TweenAlpha.Begin (energyMark.cachedGameObject, 1f, 1f);
	}

	public void HideEnergyMarkHighline ()
	{
		TweenAlpha.Begin (energyMark.cachedGameObject, 1f, 0f);
	}

	public void Hit (float addVal)
	{
		// Adds to the stored target, not the slider's mid-tween value, so successive hits
		// accumulate even while a tween runs.
		var value = progressVal + addVal;
		SetProgress (value);

		energyMarkEffect.ResetToBeginning ();
		energyMarkEffect.PlayForward ();
	}

	public void SetProgress (float value, bool useTween = true)
	{

		// Stopping the running effect keeps two tweens from driving the slider at once.
		if (sliderEffect != null) {
			sliderEffect.Stop ();
		}

		progressVal = value;

		if (useTween) {
			var effect1 = new TweenOperation (TweenSlider.Begin (energySlider.gameObject, 0.4F, value));
			var effect2 = new TweenOperation (TweenColor.Begin (energySlider.foregroundWidget.cachedGameObject, 0.2f, Color.white));
			sliderEffect = new ParallelOperation (effect1, effect2);
			sliderEffect.Execute (sliderEffectEndHandler);
		} else {
			energySlider.value = value;
			// Called directly so the marks update without waiting for a tween.
			EnergyChangeHandler ();
			sliderEffectEndHandler (null);
		}

	}

	private void sliderEffectEndHandler (IOperation op)
	{
		if (energySlider.foregroundWidget != null) {
			if (!energySlider.foregroundWidget.color.Equals (defaultColor)) {
				TweenColor.Begin (energySlider.foregroundWidget.cachedGameObject, 1f, defaultColor);
			}
		}
		sliderEffect = null;
	}

	private void EnergyChangeHandler ()
	{
		var level = ModuleBase<WorldTreeModule>.Instance.CalculateLevel (energySlider.value * ModuleBase<WorldTreeModule>.Instance.MaxEnergy);
		// Marks are offset by PHASE_FROM: at level 3 the value is 1, lighting marks 0 and 1; below
		// level 2 no mark lights.
		var levelHighlined = level - PHASE_FROM;
		for (int i = 0, cnt = levelMarks.Count; i < cnt; i++) {
			levelMarks [i].IsHighline = (i <= levelHighlined);
		}

		if (level == ModuleBase<WorldTreeModule>.Instance.MaxLevel) {
			// The activeSelf check starts the fade only when the mark first appears, not on every
			// slider change.
			if (!maxLevelMark.cachedGameObject.activeSelf) {
				maxLevelMark.cachedGameObject.SetActive (true);
				maxLevelMark.alpha = 0;
				TweenAlpha.Begin (maxLevelMark.cachedGameObject, 1f, 1f);
			}
		} else {
			maxLevelMark.cachedGameObject.SetActive (false);
		}
	}
}
