/*
 * Shows the world tree image for the current level through imageLoader. UpdateTree either swaps
 * the image at once or plays a grow-up sequence: the first effect is spawned as a child, and when
 * its FXPlayEndDetector reports completion the image changes and the second effect starts. The
 * pending callback and growupEndEvent then fire right away, without waiting for the second effect.
 * A level of 0, or no info, hides the image.
 */
using System;
using DivinaMProtocol.WorldTree;
using UnityEngine;

/// <summary>
/// 世界树形象图
/// </summary>
public class WorldTreeViewport : UIView
{
	public event Action growupEndEvent;

	public UISprite imageLoader;

	private WorldTreeInfo treeInfo;

	private GameObject fxObject01;
	private GameObject fxObject02;

	private Action effectCallback;

	private GameObject worldTreeFX01Object;
	private GameObject worldTreeFX02Object;

	public bool IsPlayingEffect
	{
		// True only while a non-null callback is waiting for the first effect to finish.
		get { return effectCallback != null; }
	}

	protected override void Start()
	{
		base.Start();

		worldTreeFX01Object = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(ModuleBase<WorldTreeModule>.Instance.WorldTreeFx01), true, false);
		worldTreeFX02Object = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(ModuleBase<WorldTreeModule>.Instance.WorldTreeFx02), true, false);
	}

	protected override void OnShow(object info)
	{
	}

	public void UpdateTree(WorldTreeInfo info, bool useTransition = false, Action callback = null)
	{
		treeInfo = info;
		if (treeInfo != null && treeInfo.level > 0)
		{
			if (useTransition)
			{
				PlayGrowUpEffect(callback);
			}
			else
			{
				ChangeWorldTreeImage();
			}
		}
		else
		{
			imageLoader.enabled = false;
		}
	}

	private void PlayGrowUpEffect(Action callback)
	{
		effectCallback = callback;
		ShowFx01();
	}

	private void ChangeWorldTreeImage()
	{
		imageLoader.enabled = true;
		// Level 3 gives the sprite "U_MAIN_035_03", padded to two digits.
		imageLoader.spriteName = string.Format("U_MAIN_035_{0:00}", treeInfo.level);
		TweenWorldTree();
	}

	protected override void OnHideLater()
	{
		imageLoader.enabled = false;
	}

	protected override void OnHide()
	{
	}

	public void OnClick()
	{
	}

	/// <summary>
	/// 显示世界树升级的特效01
	/// </summary>
	private void ShowFx01()
	{
		// If the effect asset is missing, the sequence stops here: the image stays unchanged and
		// any callback stays pending.
		if(worldTreeFX01Object == null)
		{
			return;
		}

		fxObject01 = NGUITools.AddChild(gameObject, worldTreeFX01Object);
		if (fxObject01 == null)
		{
			return;
		}

		FXPlayEndDetector detector = fxObject01.GetComponent<FXPlayEndDetector>();
		if (detector == null)
		{
			detector = fxObject01.AddComponent<FXPlayEndDetector>();
		}
		// Removing before adding leaves exactly one subscription, even if the spawned prefab
		// already carried a detector with this handler.
		detector.onFinishCallback -= Fx01EndHandler;
		detector.onFinishCallback += Fx01EndHandler;
		detector.Execute();
	}

	/// <summary>
	/// 升级特效播放完成
	/// </summary>
	/// <param name="op"></param>
	private void Fx01EndHandler(IOperation op)
	{
		ChangeWorldTreeImage();
		ShowFx02();
	}

	/// <summary>
	/// 升级特效02(光圈扩散)
	/// </summary>
	private void ShowFx02()
	{
		if(worldTreeFX02Object == null)
		{
			return;
		}

		fxObject02 = NGUITools.AddChild(gameObject, worldTreeFX02Object);
		if (fxObject02 == null)
		{
			return;
		}

		FXPlayEndDetector detector = fxObject02.GetComponent<FXPlayEndDetector>();
		if (detector == null)
		{
			detector = fxObject02.AddComponent<FXPlayEndDetector>();
		}
		detector.Execute();

		// The callback is cleared before it runs, so a callback that starts another grow-up keeps
		// its own new callback.
		var callback = effectCallback;
		effectCallback = null;
		if (callback != null)
		{
			callback();
		}

		if (growupEndEvent != null)
		{
			growupEndEvent();
		}
	}

	/// <summary>
	/// 设置收获后世界树的颜色为灰色
	/// </summary>
	private void TweenWorldTree()
	{
		if (imageLoader == null)
		{
			return;
		}

		// Begin sets up a 1 s tween; overriding from and to makes it fade from white to grey at
		// half alpha.
		TweenColor tween = TweenColor.Begin(imageLoader.gameObject, 1f, new Color(1f, 1f, 1f, 0.5f));
		tween.from = new Color(1f, 1f, 1f, 0.5f);
		tween.to = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	/// <summary>
	/// 收获世界树的动画
	/// </summary>
	public void HarvestWorldTree()
	{
		if (imageLoader == null)
		{
			return;
		}

		// Reuses the tween left by TweenWorldTree and replays it from grey to full white over 0.5
		// s, with alpha 1, since three-component Colors are opaque.
		TweenColor tween = imageLoader.GetComponent<TweenColor>();
		if (tween == null)
		{
			tween = TweenColor.Begin(imageLoader.gameObject, 0.5f, new Color(0.5f, 0.5f, 0.5f));
		}
		tween.duration = 0.5f;
		tween.from = new Color(0.5f, 0.5f, 0.5f);
		tween.to = new Color(1f, 1f, 1f);
		tween.ResetToBeginning();
		tween.PlayForward();
	}
}
