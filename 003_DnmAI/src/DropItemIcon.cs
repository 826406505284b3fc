/*
 * Animates one battle drop icon. Show picks the sprite for the drop type, then runs an optional
 * preset tween followed by a parallel move in x and y along the given curves and a shrink to 0.3
 * scale, all over the given duration. When the sequence ends, the drop's own callback receives the
 * drop data, the icon clears its state, and the manager's callback receives the icon.
 */
using UnityEngine;
using System;

/// <summary>
/// 战斗掉落icon
/// </summary>
public class DropItemIcon : AbstractPopupIcon {

	private static string CARD_NAME = "U_FIGHT__ITEM_02";
	private static string ITEM_NAME = "U_FIGHT__ITEM_01";
	private static string FRAGENT_NAME = "U_MAIN_034_PAZZLE_0";
	private static string GOLD_NAME = "U_MAIN_025_FUN_01";
	private static string ASSIST_TREASURE_BOX ="U_FIGHT__ITEM_00";

	public AnimationCurve curveX;
	public AnimationCurve curveY;

	public UISprite sprite;
	
	public TweenEffect defaultTweenEffect;
	
	private DropItemManager.PopupInfo info;
	
	private SequenceOperation operation;
	
	private Action<AbstractPopupIcon> callback;
	
	private BattleDropData dropData;
	
	public BattleDropData DropData
	{
		get
		{
			return dropData;
		}
	}

	/// <summary>
	/// 重置transform
	/// </summary>
	public override void Show(object data, float duration, Action<AbstractPopupIcon> callback)
	{
		Transform t = transform;
		t.localScale = Vector3.one;
		t.localEulerAngles = Vector3.zero;
		
		// data must be a DropItemManager.PopupInfo; any other object makes this cast throw.
		info = (DropItemManager.PopupInfo)data;
		dropData = info.dropData;
		
		this.callback = callback;
		
		// An unlisted type keeps whatever sprite name the icon already had.
		switch (info.dropData.type)
		{
			case DropType.Card:
			sprite.spriteName = CARD_NAME;
			break;
			case DropType.Gold:
			sprite.spriteName = GOLD_NAME;
			break;
			case DropType.Fragment:
			sprite.spriteName = FRAGENT_NAME;
			break;
			case DropType.Item:
			sprite.spriteName = ITEM_NAME;
			break;
			case DropType.AssistTreasureBox:
			sprite.spriteName = ASSIST_TREASURE_BOX;
			break;
			default:
			break;
		}
		
		sprite.MakePixelPerfect();
		
		//开始动画
		GameObject target = gameObject;
		
		operation = new SequenceOperation();
		
		if (defaultTweenEffect != null)
		{
			operation.Add(defaultTweenEffect);
		}
		
		//X方向坐标改变
		PosXOperation posX = new PosXOperation(target, duration);
		posX.ToValue = info.toPos.x;
		posX.IsFromTarget = true;
		posX.Curve = curveX;
		posX.Method = UITweener.Method.EaseOut;
		
		//Y方向坐标改变
		PosYOperation posY = new PosYOperation(target, duration);
		posY.ToValue = info.toPos.y;
		posY.Curve = curveY;
		posY.IsFromTarget = true;
		posY.Method = UITweener.Method.EaseOut;
		
		//缩放
		ScaleOperation scale = new ScaleOperation(target, duration);
		scale.FromValue = Vector3.one;
		scale.ToValue = new Vector3(0.3f, 0.3f, 1);
        
		//并行动画
		ParallelOperation parallel = new ParallelOperation(posX, posY, scale);
		
		operation.Add(parallel);
		
		operation.Execute(PlayEndHandler);
	
	}
	
	private void PlayEndHandler(IOperation op)
	{
		//发射掉落物品的回调函数
		Action<AbstractPopupIcon> cb = callback;
		
		//getItem点击至此的函数
		if (info != null && info.callback != null)
		{
			info.callback(info.dropData);
		}
		
		//清空数据
		Clean();		
		
		// cb holds the manager callback copied before Clean, because Clean sets the field to null.
		if (cb != null)
		{
			cb(this);
		}
	}
	
	/// <summary>
	/// Stops a running sequence so a reused icon does not keep animating, and drops the references
	/// from the last Show.
	/// </summary>
	public override void Clean()
	{
		if (operation != null)
		{
			operation.Stop();
			operation = null;
		}
		
		callback = null;
		
		info = null;
	}
}

/// <summary>
/// 战斗掉落数据
/// </summary>
public class BattleDropData
{
	public DropType type;
	public int num;
}
