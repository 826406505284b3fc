/*
 * Launches drop icons from a 3D position in the battle scene toward the UI slot for their type,
 * through the popup base class. Start must run before PopupDropItem or the visibility property,
 * since it fetches the panel and the two cameras they use.
 */
using System;
using UnityEngine;

/// <summary>
/// 战斗掉落物品管理器
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class DropItemManager : PopupIconManager
{	
	public Transform goldTransform;
	public Transform itemTransform;
	public Transform cardTransform;
	public Transform fragmentTransform;
	
	private Camera sceneCamera;
	private Camera viewCamera;
	
	private UIPanel panel;
	
	public float speed = 500f;
	
	private static DropItemManager instance;
	
	System.Random rdn = new System.Random();
	
	/// <summary>
	/// 掉落物品管理器单例
	/// </summary>
	public static DropItemManager Instance
	{
		// Found with FindObjectOfType on first access and cached afterwards.
		get
		{
			if (instance == null)
			{
				instance = (DropItemManager)FindObjectOfType(typeof(DropItemManager));
			}
			
			return instance;
		}
	}
	
	private void Start()
	{
		panel = GetComponent<UIPanel>();
		
		sceneCamera = NGUITools.FindCameraForLayer(0);
		viewCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}
	
	/// <summary>
	/// 创建掉落物品
	/// </summary>
	public void PopupDropItem(BattleDropData data, Transform from, Action<BattleDropData> callback = null)
	{
		Transform t = transform;
		
		PopupInfo info = new PopupInfo(data, callback);
		
		//设置目标地
		switch (data.type)
		{
			case DropType.Gold:
			info.toPos = t.InverseTransformPoint(goldTransform.position);
			break;
			case DropType.Card:
			info.toPos = t.InverseTransformPoint(cardTransform.position);
			break;
			case DropType.Item:
			case DropType.AssistTreasureBox:
			info.toPos = t.InverseTransformPoint(itemTransform.position);
			break;
			case DropType.Fragment:
			info.toPos = t.InverseTransformPoint(fragmentTransform.position);
			break;
		}
		
		// A type not handled above leaves toPos at its default zero, so that icon flies to this
		// transform's origin.
		info.toPos.z = 0;
		
		//设置开始位置（先从3D坐标转换到屏屏幕坐标）转到2d坐标
		Vector3 fromPos = viewCamera.ScreenToWorldPoint(sceneCamera.WorldToScreenPoint(from.transform.position));
		
		fromPos = t.InverseTransformPoint(fromPos);
		
		fromPos.z = 0;
		
		// System.Random.Next excludes its upper bound: x shifts by -100..99 and y by -50..-1, so
		// icons scatter and start slightly lower.
		int xSpan = rdn.Next(-100,100);

		fromPos.x += xSpan;

		int ySpan = rdn.Next (-50,0);
		
		fromPos.y += ySpan;
		
		// Travel time keeps the speed constant: 1000 units apart at speed 500 gives 2 seconds.
		float duration = Vector3.Distance(info.toPos, fromPos) / speed;
		Popup(info, duration, 0, fromPos);
	}
	
	/// <summary>
	/// 设置DropItem是否可见
	/// </summary>
	public bool IsDropItemVisible
	{
		get
		{
			// Reports hidden before Start has found the panel; until then the setter does nothing.
			return panel != null ? panel.alpha != 0 : false;
		}
		set
		{
			if (panel == null)
			{
				return;
			}
			
			if (value)
			{
				panel.alpha = 1;
			}
			else
			{
				panel.alpha = 0;
			}
		}
	}
	
	public class PopupInfo
	{
		public BattleDropData dropData;
		public Action<BattleDropData> callback;
		public Vector3 toPos;
		
		public PopupInfo(BattleDropData data, Action<BattleDropData> callback)
		{
			dropData = data;
			this.callback = callback;
		}
	}
}
