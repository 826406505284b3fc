/*
 * Static helpers that tutorials use to control a battle. Most of them walk the AI module's
 * m_dicAIMap of creature state machines to freeze, unfreeze, protect or find creatures, or to show
 * UI. Freezing a creature combines a timer, its idle flag, a moved collider and an idle command;
 * unfreezing undoes the first three. HideMoveableArea clears the PlayCtrller teach-mode flag that
 * ShowMoveableArea sets, and two scene-bound helpers act only in 6Battle3DScene.
 */
using System.Collections.Generic;
using UnityEngine;
using DnmAI;
using DivinaMProtocol;

public class TutorialUtility
{
	/// <summary>
	/// 啟用/禁用生物.
	/// </summary>
	/// <param name="uid">唯一ID.</param>
	/// <param name="isEnabled">如果設為 <c>true</c> 啟用.</param>
	public static void EnableCreature (long uid, bool isEnabled)
	{
		DnmAIStateMachine machine = Singleton<DnmAIModule>.Instance.GetAIMachine(uid);
		if (machine != null)
		{
			// Timer 2 is set to 0 when enabling and to float.MaxValue when disabling. The idle
			// flag only changes if SetTimer reports success.
			if (machine.SetTimer(2, isEnabled ? 0 : float.MaxValue))
			{
				// 閒置狀態為表演動畫, 故使用閒置猜時間
				machine.MyCreature.m_Attribute.m_bIdle = !isEnabled;
			}
			
			CapsuleCollider collider = machine.collider as CapsuleCollider;
			if (collider != null)
			{
				UnityEngine.Vector3 center = collider.center;
				// Disabling moves the collider center to local z = -10000. Enabling sets z to 0,
				// not to any earlier value.
				center.z = isEnabled ? 0 : -10000;
				collider.center = center;
			}
			
			if (isEnabled == false)
			{
				// 強制執行無動作, 這樣就不會在背景移動了
				ActorIdleCommand test = new ActorIdleCommand();
				test.commandType = ActorCommandType.Idle;
				machine.m_Behaviour.DoCmd(test);
			}
		}
	}
	
	/// <summary>
	/// 啟用/禁用所有怪物
	/// </summary>
	public static void EnableAllMonster (bool isEnalbed)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap != null)
		{
			foreach (var data in dicAIMap)
			{
				if(data.Value.MyCreature is CMob)
				{
					// Only CMob creatures are changed; all others keep their current state.
					EnableCreature(data.Value.MyCreature.ID, isEnalbed);
				}
			}
		}
	}
	
	/// <summary>
	/// 啟用/禁用所有生物.
	/// </summary>
	public static void EnableAllCreature (bool isEnabled)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap != null)
		{
			foreach (var data in dicAIMap)
			{
				EnableCreature(data.Value.MyCreature.ID, isEnabled);
			}
		}
	}
	
	/// <summary>
	/// 顯示可移動的範圍.
	/// </summary>
	/// <param name="target">目標.</param>
	/// <param name="pos">位置.</param>
	/// <param name="radius">半徑.</param>
	public static void ShowMoveableArea (DnmAIStateMachine target, UnityEngine.Vector3 pos, float radius)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap == null || dicAIMap.Count == 0)
			return ;
		
		// A null or empty AI map returns before these statics are set or any command is sent.
		PlayCtrller.m_bTeachMode = true;
		PlayCtrller.m_vTeachPos = pos;
		PlayCtrller.m_fTeachRadius = radius;
		
		TipRangeCommand cmd = new TipRangeCommand();
		cmd.commandType = ActorCommandType.TipRangeForTeach;
		cmd.m_vPos = pos;
		cmd.m_fRadius = radius;
		cmd.m_nFullFxID = 520201;	
		cmd.m_bShow = true;
		// The command reaches the target through Unity's SendMessage to a method named DoCommand.
		target.SendMessage("DoCommand", cmd);
	}
	
	/// <summary>
	/// 隱藏可移動的範圍.
	/// </summary>
	/// <param name="target">目標.</param>
	public static void HideMoveableArea (DnmAIStateMachine target)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap == null || dicAIMap.Count == 0)
			return ;
		
		PlayCtrller.m_bTeachMode = false;

		// Only commandType is set, so position, radius and m_bShow keep the command's defaults.
		// m_vTeachPos and m_fTeachRadius keep their last values.
		TipRangeCommand cmd = new TipRangeCommand();
		cmd.commandType = ActorCommandType.TipRangeForTeach;
		target.SendMessage("DoCommand", cmd);
	}
	
	/// <summary>
	/// 查詢符合卡片ID的目標.
	/// </summary>
	/// <returns>The first actor by card ID.</returns>
	/// <param name="cardID">Card no.</param>
	public static DnmAIStateMachine FindFirstActorByCardID (int cardID)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap != null)
		{
			foreach (var data in dicAIMap)
			{
				// Returns the first match in dictionary enumeration order, or null when none
				// matches.
				if (data.Value.MyCreature.FullID == cardID)
					return data.Value;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Enabled battle ui.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public static void EnableBattleUI (bool isEnabled)
	{
		if(UnityEngine.Application.loadedLevelName != "6Battle3DScene")
		{
			return ;
		}
			
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap != null)
		{
			foreach (var data in dicAIMap)
			{
				Singleton<BattleUIController>.Instance.ShowUIObject(data.Value.MyCreature.ID, isEnabled);
				// The loop exits after its first entry, so only that one creature's ID is passed
				// to ShowUIObject.
				break;
			}
		}
	}
	
	/// <summary>
	/// 啟用/禁用無敵模式.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public static void EnableGodMode (bool isEnabled)
	{
		Dictionary<long, DnmAIStateMachine> dicAIMap = Singleton<DnmAIModule>.Instance.m_dicAIMap;
		if (dicAIMap == null)
			return ;
		
		// Row 399002 must exist even when disabling, because its n_EIGEN_BUFF is the buff removed.
		// Only DnmMachinePlayer machines are touched.
		SKILL_DATA data = ConstDataUtil.GetRowData<SKILL_DATA>(399002);
		if (data == null)
			return ;
		
		foreach (var machine in dicAIMap)
		{
			if (machine.Value is DnmMachinePlayer)
			{
				if (isEnabled)
				{
					machine.Value.DoAddBuffCmd(399002, 9999999f);
				}
				else
				{
					machine.Value.MyCreature.m_BuffSet.DelStackBuff(data.n_EIGEN_BUFF);
				}
			}
		}
	}
	
	/// <summary>
	/// Enables the battle scene click.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public static void EnableBattleSceneClick (bool isEnabled)
	{
		if(UnityEngine.Application.loadedLevelName != "6Battle3DScene")
		{
			return ;
		}
		
		Singleton<BattleSceneLoader>.Instance.SetSceneCollision(isEnabled);
		Singleton<BattleUIController>.Instance.BottomUICollider = isEnabled;
	}
}
