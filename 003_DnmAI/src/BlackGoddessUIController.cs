/*
 * Drives a boss-mode battle overlay. It swaps its own UI group with the regular battle UI, writes
 * a countdown and a life bar, and spawns pooled hit effects and rising damage numbers. Damage
 * labels are reparented under this object's transform and moved upward by tweens that ignore time
 * scale. When their color tween finishes, they go back to the object pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackGoddessUIController : Singleton<BlackGoddessUIController>
{
	public const string HURT_EFFECT_PREFAB_NAME = "FX_MOBHPDOWN";

	public GameObject uiGroup;
	public UIPanel uiPanel;
	public UILabel timeLeftLabel;
	public UISlider lifeBar;
	public SwipeCounter swipeCounter;
	public TweenWidgetScale weaknessTweener;
	private Transform cachedTransform;
	
	private List<GameObject> fxList;

	/// <summary>
	/// Write-only; the number is shown as plain text in the label.
	/// </summary>
	public int TimeLeft
	{
		set { timeLeftLabel.text = value.ToString(); }
	}

	public float LifebarValue
	{
		set { lifeBar.value = value; }
	}

	/// <summary>
	/// Caches the transform on first read, so later reads skip the component lookup.
	/// </summary>
	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			
			return cachedTransform;
		}
	}
	
	public void Start()
	{
		fxList = new List<GameObject>();
	}

	/// <summary>
	/// Shows this overlay and hides the normal battle UI and drop icons, or does the reverse when
	/// show is false.
	/// </summary>
	public void Show(bool show)
	{
		NGUITools.SetActive(uiGroup, show);
		NGUITools.SetActive(BattleUIController.Instance.uiGroup, !show);
		
		DropItemManager.Instance.IsDropItemVisible = !show;
	}

	/// <summary>
	/// Places the effect at z -500 in the UI group's local space and turns it about the z axis by
	/// angle degrees. Its sprite animation restarts with time scale ignored, so it plays even when
	/// the game is slowed.
	/// </summary>
	public void ShowFX(float angle, Vector3 pos)
	{
		GameObject hurtFx = ObjectPoolManager.Instance.GetPrefab<GameObject>(HURT_EFFECT_PREFAB_NAME);
		GameObject fxObj = DNMTools.ClonePrefabToParent(hurtFx, uiGroup);
		if (fxObj == null)
		{
			return;
		}
		
		DNMTools.AddFXEffectAutoDestroy(fxObj, null);
		Transform t = fxObj.transform;
		t.localPosition = new Vector3(pos.x, pos.y, -500);
		Quaternion q = t.localRotation;
		q.eulerAngles = new Vector3(0, 0, angle);
		t.localRotation = q;

		UISpriteAnimation anim = fxObj.GetComponent<UISpriteAnimation>();
		if (anim == null)
		{
			return;
		}
		anim.ignoreTimeScale = true;
		anim.Reset();
	}

	/// <summary>
	/// A combo bonus pulls two pooled objects, a background number and a separate critical banner;
	/// otherwise only a plain hurt label is used. If the pool yields nothing, nothing is shown.
	/// </summary>
	public void ShowHPText(long amount, bool isComboBonus, Vector3 pos)
	{
		GameObject bgText = null;
		GameObject criText = null;
		if (isComboBonus)
		{
			bgText = ObjectPoolManager.Instance.GetNextAvailableInstanceFromPool("BlackGodCriText");
			criText = ObjectPoolManager.Instance.GetNextAvailableInstanceFromPool("Critical");
		}
		else
		{
			bgText = ObjectPoolManager.Instance.GetNextAvailableInstanceFromPool("HurtText");
		}

		if (bgText == null)
		{
			return;
		}
		
		UILabel label = bgText.GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}

		label.text = amount.ToString();
		label.cachedTransform.parent = CachedTransform;

		Billboard bill = bgText.GetComponent<Billboard>();
		if (bill != null)
		{
			bill.m_Camera = DnmAI.DnmAIModule.Instance.m_3DCamera;
		}
		
		// Example: pos (120, 40) puts the number at local (120, 40, -10) and tweens its y from 40
		// to 90.
		Vector3 newPos = new Vector3(pos.x, pos.y, -10);
		label.cachedTransform.localPosition = newPos;
		label.cachedTransform.localScale = Vector3.one;
		label.fontSize = 32;
		
		TweenY y = bgText.GetComponent<TweenY>();
		y.from = newPos.y;
		y.to = newPos.y + 50;
		y.ignoreTimeScale = true;
		
		TweenColor color = bgText.GetComponent<TweenColor>();
		color.ignoreTimeScale = true;
		// One-shot handler, so a pooled label that is reused does not collect duplicate finish
		// handlers.
		EventDelegate.Add(color.onFinished, OnHurtTextFinish, true);
		
		NGUITools.SetActive(bgText, true);
		
		// make the label always show at the first time it's been called
		bgText.SendMessage("ResetToBeginning");
		bgText.SendMessage("Play", true);

		if (criText != null)
		{
			Transform t = criText.transform;
			t.parent = CachedTransform;
			// The banner sits 50 units above the number at 1.5 scale; for pos.y 40 it starts at 90
			// and rises to 140.
			t.localPosition = new Vector3(newPos.x, newPos.y + 50, -10);
			t.localScale = Vector3.one * 1.5f;

			y = criText.GetComponent<TweenY>();
			y.from = t.localPosition.y;
			y.to = t.localPosition.y + 50;
			y.ignoreTimeScale = true;
			
			color = criText.GetComponent<TweenColor>();
			EventDelegate.Add(color.onFinished, OnHurtFinish, true);
			color.ignoreTimeScale = true;

			NGUITools.SetActive(criText, true);
			
			criText.SendMessage("ResetToBeginning");
			criText.SendMessage("Play", true);
		}
	}

	/// <summary>
	/// UITweener.current is the tween whose finish event is running, so its game object is the
	/// label or banner to return to the pool.
	/// </summary>
	private void OnHurtFinish()
	{
		UITweener tw = UITweener.current;
		ObjectPoolManager.Instance.RetrieveObject(tw.gameObject);
	}
	
	/// <summary>
	/// Restores the default font size before the label goes back to the pool.
	/// </summary>
	private void OnHurtTextFinish()
	{	
		UITweener tw = UITweener.current;
		UILabel label = tw.GetComponent<UILabel>();
		if (label != null)
		{
			label.fontSize = 32;
		}

		OnHurtFinish();
	}
}
