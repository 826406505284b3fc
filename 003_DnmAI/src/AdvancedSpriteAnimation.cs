/*
 * Drives an NGUI sprite animation through named states, each holding a sprite-name prefix, a loop
 * flag and an optional atlas. States come from the serialized list or, when forceRebuild is
 * ticked, are parsed from the sprite names in the UISprite's atlas. The component also runs in
 * edit mode, so ticking the flag rebuilds the list in the editor. Setting CurrentAnimationState
 * looks the name up and, if it is found, points the UISprite and UISpriteAnimation at that state's
 * frames and restarts them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpriteAnimationInfo
{
	public string stateName;
	public string prefix;
	public bool isLoop;
	public UIAtlas atlas;
}

/// <summary>
/// 动画控制组件
/// </summary>
[ExecuteInEditMode]
public class AdvancedSpriteAnimation : MonoBehaviour
{
	public UISpriteAnimation spriteAnimation;
	
	public List<SpriteAnimationInfo> animationStates;
	
	private string mCurrentAnimationState;
	
	protected UISprite mSprite;
	
	public bool forceRebuild = false;
	
	/// <summary>
	/// 当前状态名称
	/// </summary>
	public string CurrentAnimationState
	{
		get
		{
			return mCurrentAnimationState;
		}
		set
		{
			ChangeAnimationState(value);
		}
	}
	
	public UISprite Sprite
	{
		get
		{
			if (mSprite == null)
			{
				mSprite = GetComponent<UISprite>();
			}
			return mSprite;
		}
	}
	
	void Update()
	{
		if (forceRebuild)
		{
			// Nulling the list first means the rebuild starts empty, so sprites that were removed
			// leave no stale states behind.
			animationStates = null;
			RebuildSpriteAnimationInfoList();
		}
	}
	
	public SpriteAnimationInfo GetState(string stateName)
	{
		return animationStates.Find(delegate(SpriteAnimationInfo x) { return x.stateName == stateName; });
	}
	
	/// <summary>
	/// 重新构建状态列表
	/// </summary>
	protected void RebuildSpriteAnimationInfoList()
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<UISprite>();
		}
		
		if (spriteAnimation == null)
		{
			spriteAnimation = GetComponent<UISpriteAnimation>();
		}
		
		if (animationStates == null || forceRebuild)
		{
			animationStates = new List<SpriteAnimationInfo>();
		}
		
		// Clearing the flag makes the rebuild run once; the next Update skips it.
		forceRebuild = false;
		
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> list = mSprite.atlas.spriteList;
			for(int i=0, imax=list.Count; i<imax; ++i)
			{
				UISpriteData data = list[i];
				string[] array = data.name.Split(new char[] { '_' });//据说是精灵原名
				int length = array.Length;//长度如 底板_C_A_0000 是 4
				if (length < 3)
				{
					continue;
				}
				// Names need at least three '_' parts. For "Hero_L_Run_0000" the state key is
				// "Run", the "L" before it marks a looping state, and the prefix becomes
				// "Hero_L_Run_". Only the first sprite in atlas order creates a state for a key;
				// later frames with the same key stop at the duplicate check.
				string key = array[length - 2];

				if (GetState(key) != null)
				{
					continue;
				}

				//解析名称
				string strIsLoop = array[length - 3];
				string prefix = string.Empty;
				for (int j = 0; j < length - 1; ++j)
				{
					prefix += array[j] + "_";
				}
				
				// Parsed entries leave atlas null, so ChangeAnimationState never swaps the atlas
				// for them.
				var info = new SpriteAnimationInfo();
				info.stateName = key;
				info.prefix = prefix;
				info.isLoop = strIsLoop == "L";
				animationStates.Add(info);
			}
		}
	}
	
	/// <summary>
	/// 状态切换
	/// </summary>
	protected void ChangeAnimationState(string newState)
	{
		if (animationStates == null)
		{
			return;
		}
		
		// An unknown name or a missing list leaves the current state untouched.
		SpriteAnimationInfo info = GetState(newState);
		if (info == null)
		{
			return;
		}
		
		//相同状态则不重新播放，只有循环状态需要应用
		if (mCurrentAnimationState == newState && spriteAnimation.loop && info.prefix == spriteAnimation.namePrefix)
		{
			// A looping state that is already playing with the same prefix keeps running; a
			// one-shot state restarts even when it is selected again.
			return;
		}
		
		//切换图集
		mCurrentAnimationState = newState;
		if (info.atlas != null && info.atlas != mSprite.atlas)
		{
			mSprite.atlas = info.atlas;
		}
		
		spriteAnimation.namePrefix = info.prefix;
		// The frame named prefix + "0000" is shown at once and sized pixel-perfect before the
		// animation is reset with the new loop flag.
		mSprite.spriteName = info.prefix + "0000";
		mSprite.MakePixelPerfect();
		spriteAnimation.loop = info.isLoop;
		spriteAnimation.Reset();
	}
	
	
	/// <summary>
	/// 动画事件
	/// </summary>
	/// <param name="animationObject"></param>
	public virtual void OnAnimationFinish(GameObject animationObject)
	{

	}
}
