/*
 * Static helpers that screens call to open message, store and loading popups through UIManager and
 * to play audio through AudioManager. They also check diamonds, action points, challenge points
 * and box capacity against the player modules and ConstDataUtil settings. The purchase flows chain
 * together. A capacity check shows a full-box dialog, and its extend button runs the extend
 * confirmation. On submit that confirmation sends a ConsumeReq to GameServerService, and the
 * response handler reruns the capacity check. Other methods convert protocol enums to reward icon
 * types, copy transforms, resize widgets and do recovery-time arithmetic on server Unix time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DivinaMProtocol;
using DivinaMProtocol.Common;

public class DNMTools
{
	private static UIEventListener.VoidDelegate gt;

	#region public interfaces

	/// <summary>
	/// Shows msg in a box with an empty button array, opened as closeable and with isAvoidBlock
	/// set.
	/// </summary>
	public static void ShowMessage(string msg)
	{
		MessageBoxShower boxInfo = new MessageBoxShower(msg, new ButtonParam[0]);
		ShowMessage(boxInfo, true, true);
	}

	/// <summary>
	/// Looks up the text for a result code. When none is found, the Response_Result member name is
	/// shown instead, or the bare number if the value matches no member, because Enum.ToString
	/// falls back to the digits.
	/// </summary>
	public static void ShowMessage(Int32 resultValue)
	{
		string message = ConstDataUtil.GetMessage(resultValue);
		if (string.IsNullOrEmpty(message))
		{
			DivinaMProtocol.Response_Result result = (DivinaMProtocol.Response_Result)resultValue;
			message = result.ToString();
		}
		ShowMessage(message);
	}

	/// <summary>
	/// Builds a two-button box with confirm first and cancel second, each carrying its own callback
	/// (either may be null), and opens it with isCloseable false.
	/// </summary>
	public static void ShowMessage(string message, string confirmText, UIEventListener.VoidDelegate confirmCallback, string cancelText, UIEventListener.VoidDelegate cancelCallback = null,
	                               bool isAvoidBlock = false)
	{
		ButtonParam confirmButton = new ButtonParam();
		confirmButton.buttonText = confirmText;
		confirmButton.buttonCallback = confirmCallback;
		confirmButton.buttonType = ButtonParam.MessageBoxButtonType.Confirm;
		ButtonParam cancelButton = new ButtonParam();
		cancelButton.buttonText = cancelText;
		cancelButton.buttonCallback = cancelCallback;
		cancelButton.buttonType = ButtonParam.MessageBoxButtonType.Cancel;

		MessageBoxShower boxInfo = new MessageBoxShower(message, new ButtonParam[] { confirmButton, cancelButton });

		ShowMessage(boxInfo, false, isAvoidBlock);
	}

	/// <summary>
	/// Single confirm button with an optional callback, opened with isCloseable false.
	/// </summary>
	public static void ShowMessage(string message, string confirmText, UIEventListener.VoidDelegate confirmCallback = null, bool isAvoidBlock = false)
	{
		ButtonParam confirmButton = new ButtonParam();
		confirmButton.buttonText = confirmText;
		confirmButton.buttonCallback = confirmCallback;
		confirmButton.buttonType = ButtonParam.MessageBoxButtonType.Confirm;

		MessageBoxShower boxInfo = new MessageBoxShower(message, new ButtonParam[] { confirmButton });

		ShowMessage(boxInfo, false, isAvoidBlock);
	}

	/// <summary>
	/// All other ShowMessage overloads funnel into this one, which pops the CheckBox UI with info
	/// as its data.
	/// </summary>
	public static void ShowMessage(MessageBoxShower info, bool isCloseable=false,bool isAvoidBlock = false)
	{
		Singleton<UIManager>.Instance.Popup(UIName.CheckBox, info, isCloseable, isAvoidBlock, true);
	}

	/// <summary>
	/// Falls back to text 464 when no message is given. Confirm runs OpenStorePage, and cancel runs
	/// cancelCallback, which may be null.
	/// </summary>
	public static void ShowDiamondNotEnoughMessage(string replacedMessage = null, UIEventListener.VoidDelegate cancelCallback = null)
	{
		if (string.IsNullOrEmpty(replacedMessage))
		{
			replacedMessage = ConstDataUtil.GetUIText(464);
		}
		ShowMessage(replacedMessage, ConstDataUtil.GetUIText(183), OpenStorePage, ConstDataUtil.GetUIText(8), cancelCallback);
	}

	/// <summary>
	/// Ends in one of three boxes: too few diamonds, a new capacity out of range, or a priced
	/// confirmation. Only on submit does callback go to SendCommand as the response handler. Every
	/// other exit calls it with null, so callers must accept a null event.
	/// </summary>
	public static void ShowExtendItemMessage(Action<ServerServiceEvent> callback = null)
	{
		int totalCost = ConstDataUtil.GetIVariable("COST_ITEMBOX");
		if (ModuleBase<PlayerDataModule>.Instance.TotalDiamond < totalCost)
		{
			ShowDiamondNotEnoughMessage(null, delegate(GameObject go) {
				if (callback != null)
				{
					callback(null);
				}
				});
			return;
		}
		int currentMaxNum = ModuleBase<ItemModule>.Instance.MaxItemNum;
		// Example: MaxItemNum 100 and EXPANSION_ITEMBOX 10 give 110, shown as 100 and 110 in text
		// 667. A sum above maxCardItemCapacity, or a negative one, shows text 697 instead.
		int nextMaxNum = currentMaxNum + ConstDataUtil.GetIVariable("EXPANSION_ITEMBOX");
		if (nextMaxNum < 0 || nextMaxNum > CommonData.maxCardItemCapacity)
		{
			ShowMessage(ConstDataUtil.GetUIText(697), ConstDataUtil.GetUIText(183), delegate(GameObject go) {
				if (callback != null)
				{
					callback(null);
				}
				});
			
			return;
		}
		string message = ConstDataUtil.GetUIText(667, new object[]{currentMaxNum, nextMaxNum});
		ShowStoreMessage(ConstDataUtil.GetUIText(660), ConstDataUtil.GetUIText(663), message, DivinaMProtocol.CoinType.Diamond, totalCost,
		                 delegate(bool isSubmit) {
				if (isSubmit)
				{
					DivinaMProtocol.Consume.ConsumeReq request = new DivinaMProtocol.Consume.ConsumeReq();
					request.type = (int)DivinaMProtocol.Consume.ConsumeReq.ConsumptionType.EXPAND_ITEM_SPACE;
					Singleton<GameServerService>.Instance.SendCommand(request, callback);
				} else
				{
					if (callback != null)
						{
							callback(null);
						}
				}
				});
	}

	/// <summary>
	/// Same flow as ShowExtendItemMessage for the card box, using the ROLEBOX settings,
	/// CardModule.MaxCardNum, texts 659, 666 and 696, and EXPAND_CARD_SPACE.
	/// </summary>
	public static void ShowExtendCardMessage(Action<ServerServiceEvent> callback = null)
	{
		int totalCost = ConstDataUtil.GetIVariable("COST_ROLEBOX");
		if (ModuleBase<PlayerDataModule>.Instance.TotalDiamond < totalCost)
		{
			ShowDiamondNotEnoughMessage(null, delegate(GameObject go) {
				if (callback != null)
				{
					callback(null);
				}
				});
			return;
		}
		
		int currentMaxNum = ModuleBase<CardModule>.Instance.MaxCardNum;
		int nextMaxNum = currentMaxNum + ConstDataUtil.GetIVariable("EXPANSION_ROLEBOX");
		if (nextMaxNum < 0 || nextMaxNum > CommonData.maxCardItemCapacity)
		{
			ShowMessage(ConstDataUtil.GetUIText(696), ConstDataUtil.GetUIText(183), delegate(GameObject go) {
				if (callback != null)
				{
					callback(null);
				}
				});
			
			return;
		}
		string message = ConstDataUtil.GetUIText(666, new object[]{currentMaxNum, nextMaxNum});
		ShowStoreMessage(ConstDataUtil.GetUIText(659), ConstDataUtil.GetUIText(663), message, DivinaMProtocol.CoinType.Diamond, totalCost,
		                 delegate(bool isSubmit) {
				if (isSubmit)
				{
					DivinaMProtocol.Consume.ConsumeReq request = new DivinaMProtocol.Consume.ConsumeReq();
					request.type = (int)DivinaMProtocol.Consume.ConsumeReq.ConsumptionType.EXPAND_CARD_SPACE;
					Singleton<GameServerService>.Instance.SendCommand(request, callback);
				} else
				{
					if (callback != null)
						{
							callback(null);
						}
				}
				});
	}
	
	/// <summary>
	/// Opens the StoreMessageBox popup with the option object. The callback receives a bool that
	/// the extend and refill handlers here treat as submit or cancel.
	/// </summary>
	public static void ShowStoreMessage(string title, string subTitle, string body, CoinType coinType, int cost, Action<bool> callback)
	{
		StoreMessageOption opt = new StoreMessageOption(title, subTitle, body, coinType, cost, callback);
		Singleton<UIManager>.Instance.Popup(UIName.StoreMessageBox, opt, false, false, false);
	}
	
	/// <summary>
	/// Reuses the CheckBox popup as a loading overlay. It opens an empty box, then walks from
	/// TopView to the MessageBoxController view, and closes the box again if any link is missing.
	/// Otherwise the message view is hidden and a PageLoadingView is added to the top view; the add
	/// is skipped when one already exists, so repeated calls do not stack components.
	/// </summary>
	public static void ShowPageLoadingUI()
	{
        // Opens the box before TopView is read below; null info, not closeable, with isAvoidBlock
        // true.
        ShowMessage(null,false,true);
        if(Singleton<UIManager>.Instance.TopView == null)
        {
            //对话框没弹出来，就不做转圈操作
            Singleton<UIManager>.Instance.Close(UIName.CheckBox, true);
            return;
        }
        if(Singleton<UIManager>.Instance.TopView.gameObject == null)
        {
            //对话框没弹出来，就不做转圈操作
            Singleton<UIManager>.Instance.Close(UIName.CheckBox, true);
            return;
        }
		MessageBoxController ctrl = Singleton<UIManager>.Instance.TopView.gameObject.GetComponent<MessageBoxController>();
        if (ctrl == null)
        {
            //对话框没弹出来，就不做转圈操作
            Singleton<UIManager>.Instance.Close(UIName.CheckBox, true);
            return;
        }
		MessageCheckBox checkBox = ctrl.view;
		if (checkBox == null)
		{
            //对话框没弹出来，就不做转圈操作
            Singleton<UIManager>.Instance.Close(UIName.CheckBox, true);
            return;
		}
		// Only the message view is hidden; the popup object stays open to host the loading
		// component.
		NGUITools.SetActive(checkBox.gameObject, false);
		if (Singleton<UIManager>.Instance.TopView.gameObject.GetComponent<PageLoadingView>() != null)
		{
			return;
		}
		Singleton<UIManager>.Instance.TopView.gameObject.AddComponent<PageLoadingView>();
	}

	/// <summary>
	/// Confirm handler of the diamond shortage box; it pops the AgeRequirement UI as closeable,
	/// with no data.
	/// </summary>
	private static void OpenStorePage(UnityEngine.GameObject go)
	{
		Singleton<UIManager>.Instance.Popup(UIName.AgeRequirement, null, true, false, false);
	}
	#endregion
	#region common
	/// <summary>
	/// The string overloads ignore null or empty names and resolve the path through AssetHelper;
	/// the AudioClip overloads pass the clip straight to AudioManager.
	/// </summary>
	public static void PlayVoice(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(AudioManager.AudioType.Voice, AssetHelper.GetVoicePath(name));
	}

	public static void PlayVoice(AudioClip clip)
	{
		Singleton<AudioManager>.Instance.Play(AudioManager.AudioType.Voice, clip);
	}

	public static void PlaySound(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(AudioManager.AudioType.Sound, AssetHelper.GetSoundPath(name));
	}

	public static void PlaySound(AudioClip clip)
	{
		Singleton<AudioManager>.Instance.Play(AudioManager.AudioType.Sound, clip);
	}

	public static void PlayBGM(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(AudioManager.AudioType.BackgroundMusic, AssetHelper.GetBGMPath(name));
	}

	public static void StopBGM()
	{
		Singleton<AudioManager>.Instance.Stop(AudioManager.AudioType.BackgroundMusic);
	}
	#endregion

	#region data-related methods
	/// <summary>
	/// Single-button box with text 701, not closeable. buttonType is left at its default, unlike
	/// the confirm buttons built above.
	/// </summary>
	public static void ShowRetryDialog(UIEventListener.VoidDelegate callback)
	{
		ButtonParam buttonParam = new ButtonParam();
		buttonParam.buttonText = ConstDataUtil.GetUIText(183);
		buttonParam.buttonCallback = callback;
		ShowMessage(new MessageBoxShower(ConstDataUtil.GetUIText(701), new ButtonParam[]{buttonParam}),false,true);
	}
	
	/// <summary>
	/// Unlike ShowMessage(Int32), no enum-name fallback is applied, so an unknown code shows
	/// whatever GetMessage returns.
	/// </summary>
	public static void ShowReloginDialog(Response_Result result)
	{
		string message = ConstDataUtil.GetMessage((Int32)result);
		ShowReloginDialog(message);
	}
	
	/// <summary>
	/// The only button loads the 1AppStartup scene; the box is opened with isCloseable false.
	/// </summary>
	public static void ShowReloginDialog(string message)
	{
		ButtonParam buttonParam = new ButtonParam();
		buttonParam.buttonText = ConstDataUtil.GetUIText(183);
		buttonParam.buttonCallback = delegate(GameObject go) {
			Singleton<UIManager>.Instance.LoadScene("1AppStartup", false);
		};
		ShowMessage(new MessageBoxShower(message, new ButtonParam[]{buttonParam}),false,true);
	}
	#endregion

	#region display

	/// <summary>
	/// Loads a scene with UIName.None as the next UI and no data.
	/// </summary>
	public static void LoadLevel(string name, bool useLoading = true)
	{
		Singleton<UIManager>.Instance.LoadScene(name, UIName.None, null, useLoading);
	}

	public static void LoadLevel(string name, UIName next, object data = null, bool useLoading = true)
	{
		Singleton<UIManager>.Instance.LoadScene(name, next, data, useLoading);
	}

	/// <summary>在选关卡之前就判断行动力是否足够，如果不够则弹出购买行动力窗口。</summary>
	public static bool CheckActionPointBeforeClickStage(Int32 APCost)
	{
		// Returns true only when AP covers APCost. Otherwise it returns false after either showing
		// message 650, when AP is already at the level maximum, or opening the refill store box
		// priced by RECUPERATE_COST.
		if (ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint >= APCost) 
		{
			return true;
		} 
		else 
		{
			Int32 costOfBuyingAP = ConstDataUtil.GetIVariable("RECUPERATE_COST");
			Int32 currentAP = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint;
			Int32 maxActionPoint = ModuleBase<PlayerDataModule>.Instance.LevelData.n_MAX_ACT;
			if (currentAP >= maxActionPoint)
			{
				ShowMessage(650);
				return false;
			}
			// The upper figure shown is current AP plus the level maximum: 5 AP with n_MAX_ACT 50
			// appears as 5 and 55 in text 664.
			maxActionPoint = currentAP + ModuleBase<PlayerDataModule>.Instance.LevelData.n_MAX_ACT;
			string message = ConstDataUtil.GetUIText(664, new object[]{currentAP,maxActionPoint});
			ShowStoreMessage(ConstDataUtil.GetUIText(661), ConstDataUtil.GetUIText(663), message, DivinaMProtocol.CoinType.Diamond, costOfBuyingAP, APMessageHandler);
			return false;
		}
	}
	
	/// <summary>
	/// Store box callback. On submit it sends a REFILL_ACTION_POINT request with no response
	/// callback; on cancel it does nothing.
	/// </summary>
	private static void APMessageHandler(bool isSubmit)
	{
		if (isSubmit) 
		{
			DivinaMProtocol.Consume.ConsumeReq request = new DivinaMProtocol.Consume.ConsumeReq();
			request.type = (Int32)DivinaMProtocol.Consume.ConsumeReq.ConsumptionType.REFILL_ACTION_POINT;
			Singleton<GameServerService>.Instance.SendCommand(request, null);
		}
	}
	
	/// <summary>判断能否进入舞台。</summary>
	public static bool CheckChallengePointBeforeClickStart()
	{
		// One point is enough to enter, and this check runs before the tutorial and refill logic.
		if (ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint >= 1)
		{
			return true;
		}
		
		// While the tutorial runs, no refill is offered; message 2250 is shown instead.
		if (ModuleBase<Galnevia.Tutorial.TutorialModule>.Instance.IsRunning) 
		{
			ShowMessage(2250);
			return false;
		}
		
		Int32 costOfBuyingCP = ConstDataUtil.GetIVariable("RECOVERY_COST");
		Int32 currentCP = ModuleBase<PlayerDataModule>.Instance.PlayerPVPInfoData.challengePoint;
		Int32 maxChallengePoint = ConstDataUtil.GetIVariable("PVP_NUMBER");
		// Reached only with fewer than one point, so this branch is taken only when PVP_NUMBER is
		// no greater than the current point count.
		if (currentCP >= maxChallengePoint)
		{
			ShowMessage(2250);
			return false;
		}
		string message = ConstDataUtil.GetUIText(665, new object[]{currentCP, maxChallengePoint});
		ShowStoreMessage(ConstDataUtil.GetUIText(662), ConstDataUtil.GetUIText(663), message, DivinaMProtocol.CoinType.Diamond, costOfBuyingCP, CPMessageHandler);
		
		return false;
	}
	
	/// <summary>
	/// Same as APMessageHandler, but it requests REFILL_CHALLENGE_POINT.
	/// </summary>
	private static void CPMessageHandler(bool isSubmit)
	{
		if (isSubmit) 
		{
			DivinaMProtocol.Consume.ConsumeReq request = new DivinaMProtocol.Consume.ConsumeReq();
			request.type = (Int32)DivinaMProtocol.Consume.ConsumeReq.ConsumptionType.REFILL_CHALLENGE_POINT;
			Singleton<GameServerService>.Instance.SendCommand(request, null);
		}
	}

	/// <summary>
	/// Maps each listed exchange type to the icon type of the same name, except Fragment, which
	/// becomes GalleryFragment; any other type gives None.
	/// </summary>
	public static REWARD_ICON_TYPE ConvertExchangeTypeToRewardIconType(DivinaMProtocol.ExchangeType type)
	{
		switch (type)
		{
		case DivinaMProtocol.ExchangeType.Item: { return REWARD_ICON_TYPE.Item; }
		case DivinaMProtocol.ExchangeType.Gold: { return REWARD_ICON_TYPE.Gold; }
		case DivinaMProtocol.ExchangeType.Friend_Point: { return REWARD_ICON_TYPE.Friend_Point; }
		case DivinaMProtocol.ExchangeType.Action_Point: { return REWARD_ICON_TYPE.Action_Point; }
		case DivinaMProtocol.ExchangeType.Diamond: { return REWARD_ICON_TYPE.Diamond; }
		case DivinaMProtocol.ExchangeType.Card: { return REWARD_ICON_TYPE.Card; }
		case DivinaMProtocol.ExchangeType.Fragment: { return REWARD_ICON_TYPE.GalleryFragment; }
		default: { return REWARD_ICON_TYPE.None; }
		}
	}

	/// <summary>
	/// Returns null for a null prefab or a null AddChild result. Otherwise the clone, parented
	/// under parent, is given the prefab's own local position, rotation and scale.
	/// </summary>
	public static GameObject ClonePrefabToParent(GameObject prefabObj, GameObject parent)
	{
		if (prefabObj == null)
		{
			return null;
		}
		GameObject obj = NGUITools.AddChild(parent, prefabObj);
		if (obj == null)
		{
			return null;
		}
		obj.transform.localPosition = prefabObj.transform.localPosition;
		obj.transform.localRotation = prefabObj.transform.localRotation;
		obj.transform.localScale = prefabObj.transform.localScale;
		return obj;
	}

	/// <summary>
	/// Copies local, not world, values; neither argument is null-checked.
	/// </summary>
	public static void CopyTotalTransform(GameObject fromObject, GameObject toObject)
	{
		toObject.transform.localPosition = fromObject.transform.localPosition;
		toObject.transform.localRotation = fromObject.transform.localRotation;
		toObject.transform.localScale = fromObject.transform.localScale;
	}

	/// <summary>
	/// Display data filled by GetRewardItemStruct. The DefaultValue attributes only annotate and do
	/// not initialize, so the strings stay null until assigned.
	/// </summary>
	public class RewardItemStruct
	{
		[System.ComponentModel.DefaultValue(false)]
		public bool IsFragment{get;set;}
		[System.ComponentModel.DefaultValue(false)]
		public bool IsItem { get; set; }
		[System.ComponentModel.DefaultValue("")]
		public string rewardDescribe { get; set; }
		[System.ComponentModel.DefaultValue("")]
		public string normalRewardIconName { get; set; }
		public DNMIcon.IconType itemIconType { get; set; }
	}

	/// <summary>
	/// Linear search that returns the first Transform whose name matches exactly, or null when none
	/// does.
	/// </summary>
	public static GameObject FindGameObjectByName(Transform[] components, string name)
	{
		foreach (Transform t in components)
		{
			if (t.name == name)
			{
				return t.gameObject;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Sets the detector's callback before Execute runs, then also adds OnDisableAutoDestroy
	/// through AddFXEffectOnDisableDestroy.
	/// </summary>
	public static void AddFXEffectAutoDestroy(GameObject fxObj, Action<IOperation> onFinishedCallback = null)
	{
        var autoDestroy = fxObj.AddComponent<FXPlayEndDetector>();
        autoDestroy.onFinishCallback = onFinishedCallback;
        autoDestroy.Execute();
        AddFXEffectOnDisableDestroy(fxObj);
	}

	public static void AddFXEffectOnDisableDestroy(GameObject fxObj)
	{
        fxObj.AddComponent<OnDisableAutoDestroy>();
	}

	/// <summary>
	/// Only Card and Item map; every other gacha type gives None.
	/// </summary>
	public static REWARD_ICON_TYPE GachaTypeToRewardIconType(DivinaMProtocol.GachaType gachaType)
	{
		switch (gachaType)
		{
		case DivinaMProtocol.GachaType.Card:
		{
			return REWARD_ICON_TYPE.Card;
		}
		case DivinaMProtocol.GachaType.Item:
		{
			return REWARD_ICON_TYPE.Item;
		}
		default:
			return REWARD_ICON_TYPE.None;
		}
	}

	/// <summary>
	/// CoordinationPoint maps to Assist_Point, the other listed bonus types map by name, and
	/// unlisted ones give None.
	/// </summary>
	public static REWARD_ICON_TYPE GachaBonusTypeToRewardIconType(DivinaMProtocol.GachaBonusType bonusType)
	{
		switch (bonusType)
		{
		case DivinaMProtocol.GachaBonusType.Diamond:
		{
			return REWARD_ICON_TYPE.Diamond;
		}
		case DivinaMProtocol.GachaBonusType.FriendPoint:
		{
			return REWARD_ICON_TYPE.Friend_Point;
		}
		case DivinaMProtocol.GachaBonusType.CoordinationPoint:
		{
			return REWARD_ICON_TYPE.Assist_Point;
		}
		case DivinaMProtocol.GachaBonusType.Gold:
		{
			return REWARD_ICON_TYPE.Gold;
		}
		case DivinaMProtocol.GachaBonusType.Card:
		{
			return REWARD_ICON_TYPE.Card;
		}
		case DivinaMProtocol.GachaBonusType.Item:
		{
			return REWARD_ICON_TYPE.Item;
		}
		case DivinaMProtocol.GachaBonusType.GalleryFragment:
		{
			return REWARD_ICON_TYPE.GalleryFragment;
		}
		default:
		{
			return REWARD_ICON_TYPE.None;
		}
		}
	}

	/// <summary>
	/// Keeps, in order, the elements whose n_INTENSITY is at least the value of variable 179.
	/// Elements that are neither BaseCard nor BaseItem count as intensity 0, so they are kept only
	/// if that threshold is 0 or less.
	/// </summary>
	public static List<T> FindWarningCardOrItem<T>(IList<T> dataList)
	{
		List<T> warningList = new List<T>();
		int n_Intensity_warning = ConstDataUtil.GetIVariable(179);
		foreach (T t in dataList)
		{
			int n_Intensity = 0;
			if (t is BaseCard)
			{
				n_Intensity = (t as BaseCard).Data.n_INTENSITY;
			}
			else if(t is BaseItem)
			{
				n_Intensity = (t as BaseItem).Data.n_INTENSITY;
			}
			if (n_Intensity < n_Intensity_warning)
			{
				continue;
			}
			warningList.Add(t);
		}
		return warningList;
	}
	
	/// <summary>
	/// For Item, Card and Fragment, param is the id and num is the count. For Gold, Friend_Point,
	/// Action_Point and Diamond, param is the amount and num is unused; for example, Gold with
	/// param 500 gives text 276 followed by " X 500". Unlisted types return an unfilled struct.
	/// </summary>
	public static RewardItemStruct GetRewardItemStruct(DivinaMProtocol.ExchangeType type, Int32 param, Int32 num)
	{
		RewardItemStruct rs = new RewardItemStruct();
		switch (type)
		{
		case DivinaMProtocol.ExchangeType.Item:
		{
			rs.IsItem = true;
			rs.itemIconType = DNMIcon.IconType.ITEM;
			rs.rewardDescribe = ConstDataUtil.GetItemName(param) + " X " + num.ToString();
			
			break;
		}
		case DivinaMProtocol.ExchangeType.Gold:
		{
			rs.normalRewardIconName = "U_MAIN_025_FUN_01";
			rs.rewardDescribe = ConstDataUtil.GetUIText(276) + " X " + param.ToString();
			break;
		}
		case DivinaMProtocol.ExchangeType.Friend_Point:
		{
			rs.normalRewardIconName = "U_MAIN_025_FUN_03";
			rs.rewardDescribe = ConstDataUtil.GetUIText(277) + " X " + param.ToString();
			break;
		}
		case DivinaMProtocol.ExchangeType.Action_Point:
		{
			rs.normalRewardIconName = "U_MAIN_001_FUN_43";
			// An Action_Point param of -1 shows text 963 in place of a number.
			rs.rewardDescribe = ConstDataUtil.GetUIText(278) + " X " + (param == -1 ? ConstDataUtil.GetUIText(963) : param.ToString());
			break;
		}
		case DivinaMProtocol.ExchangeType.Diamond:
		{
			rs.normalRewardIconName = "U_MAIN_025_FUN_02";
			rs.rewardDescribe = ConstDataUtil.GetUIText(279) + " X " + param.ToString();
			break;
		}
		case DivinaMProtocol.ExchangeType.Card:
		{
			rs.IsItem = true;
			rs.itemIconType = DNMIcon.IconType.CARD;
			rs.rewardDescribe = ConstDataUtil.GetCardName(param) + " X " + num.ToString();
			break;
		}
		case DivinaMProtocol.ExchangeType.Fragment:
		{
			rs.IsItem = true;
			rs.IsFragment = true;
			rs.itemIconType = DNMIcon.IconType.CARD;
			// Appends text 821 to the card name and sets both IsItem and IsFragment with the card
			// icon type.
			rs.rewardDescribe = ConstDataUtil.GetCardName(param)+ConstDataUtil.GetUIText(821) + " X " + num.ToString();
			break;
		}
		}
		return rs;
	}
	
	/// <summary>
	/// Gold, Friend_Point and Diamond defer to ConstDataUtil checks with the current balance and
	/// attachNum. Action_Point ignores attachNum and is true only while AP is below the level
	/// maximum. Any other type is true.
	/// </summary>
	public static bool CheckExcnangeValueAvaiable(DivinaMProtocol.ExchangeType type, Int32 attachNum)
	{
		switch (type)
		{
		case DivinaMProtocol.ExchangeType.Gold:
		{
			return ConstDataUtil.CheckGoldAvaiable(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Gold, attachNum);
		}
		case DivinaMProtocol.ExchangeType.Friend_Point:
		{
			return ConstDataUtil.CheckFriendPointAvaiable(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FriendPoint, attachNum);
		}
		case DivinaMProtocol.ExchangeType.Diamond:
		{
			return ConstDataUtil.CheckDiamondAvaiable(ModuleBase<PlayerDataModule>.Instance.TotalDiamond, attachNum);
		}
		case DivinaMProtocol.ExchangeType.Action_Point:
		{
			return ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.ActionPoint < ModuleBase<PlayerDataModule>.Instance.LevelData.n_MAX_ACT;
		}
		default:
		{
			return true;
		}
		}
	}

	/// <summary>
	/// Fills only gender, textures, model and weapon from the card, with n_ID set to -1.
	/// </summary>
	public static MOB_DATA CreateMobDataFromCard(CardItem item)
	{
		MOB_DATA data = new MOB_DATA();
		data.n_ID = -1;
		data.n_GENDER = item.Data.n_GENDER;
		data.n_TEXTURES = item.TextureID;
		data.s_MODEL = item.Data.s_MODEL;
		data.n_DF_WEAPON = item.WeaponID;
		return data;
	}


	public static int GetClientBuild()
	{
		return CommonData.ClientBuild;
	}
	
	/// <summary>
	/// Returns the Android app version constant on every platform.
	/// </summary>
	public static string GetDeviceVersion()
	{
		return CommonData.AppVersion_Android;
	}
	//t [0.0,1.0];
	public static Vector3 CalculateBezier(Vector3 fromPos,Vector3 controlPos, Vector3 toPos, float time)
	{
		// Quadratic Bézier: (1-t)²·from + 2(1-t)t·control + t²·to. Only values above 1 are
		// clamped. At t = 0.5 the weights are 0.25, 0.5 and 0.25, giving the midpoint pulled
		// toward the control point.
		if (time > 1.0f)
		{
			time = 1.0f;
		}
		float time1 = 1.0f - time;
		float time1PowTwo = time1 * time1;
		float timePowTowTimeOne = 2 * time1 * time;
		float timePowTwo = time * time;
		return time1PowTwo * fromPos
			+ timePowTowTimeOne * controlPos
				+ timePowTwo * toPos;
	}

	/// <summary>
	/// Returns the Android protocol version constant on every platform.
	/// </summary>
	public static UInt16 GetProtocolVersion()
	{
		return CommonData.protocolVersion_Android;
	}

	public static void StopVoice()
	{
		Singleton<AudioManager>.Instance.Stop(AudioManager.AudioType.Voice);
	}
	
	/// <summary>
	/// Points recovered since the last recovery, capped at maxRecorvPoint. Integer division drops
	/// partial intervals: with now 1000, previous 700 and interval 100 the result is 3, then min(3,
	/// max). A zero interval throws DivideByZeroException.
	/// </summary>
	public static int ComputeRecorverPoint(int previouseRecorverTime, int recorverInterval, int maxRecorvPoint)
	{
		return Math.Min((ServerTime.UnixTimeStamp - previouseRecorverTime) / recorverInterval, maxRecorvPoint);
	}

	/// <summary>
	/// Seconds until the next point: previous 700 plus interval 100 at server time 750 gives 50 s.
	/// The span turns negative once that moment has passed.
	/// </summary>
	public static TimeSpan ComputeHowLongToRecorverPoint(int previousRecorverTime, int recorverInterval)
	{
		return new TimeSpan(0, 0, previousRecorverTime + recorverInterval - ServerTime.UnixTimeStamp);
	}

	/// <summary>
	/// Shows minutes and seconds only, so 125 s gives 02:05 and hours are dropped (3700 s gives
	/// 01:40). A zero or negative span gives 00:00.
	/// </summary>
	public static string ConvertRecoverToString(TimeSpan remainingTime)
	{
		if (remainingTime.TotalSeconds > 0.0)
		{
			return string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
		}
		else
		{
			return "00:00";
		}
	}

	
	/// <summary>
	/// Switches aspect locking to Free so MakePixelPerfect can size both axes, then restores the
	/// previous setting.
	/// </summary>
	public static void MakePixelPerfect(UIWidget widget)
	{
		UIWidget.AspectRatioSource tmp = widget.keepAspectRatio;
		widget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		widget.MakePixelPerfect();
		widget.keepAspectRatio = tmp;
	}
	
	/// <summary>
	/// After the pixel-perfect pass, BasedOnWidth is set before width is assigned so the height
	/// follows the new width at the widget's ratio. The original setting is restored last.
	/// </summary>
	public static void ScaleWithWidth(UIWidget widget, int width)
	{
		UIWidget.AspectRatioSource tmp = widget.keepAspectRatio;
		widget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		widget.MakePixelPerfect();
		widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		widget.width = width;
		widget.keepAspectRatio = tmp;
	}

	/// <summary>
	/// Opens a closeable box with two buttons, the function page (707) then extend (706). Extend
	/// runs the item extend flow, whose response rechecks capacity.
	/// </summary>
	public static void ShowItemFullMessage()
	{
		ButtonParam extendButton = new ButtonParam();
		extendButton.buttonText = ConstDataUtil.GetUIText(706);
		extendButton.buttonCallback = ExtendItemClickHandler;
		ButtonParam funcButton = new ButtonParam();
		funcButton.buttonText = ConstDataUtil.GetUIText(707);
		funcButton.buttonCallback = ItemFuncBtnClickHandler;
		ShowMessage(new MessageBoxShower(ConstDataUtil.GetUIText(705), new ButtonParam[]{funcButton, extendButton}), true, false);
	}

	/// <summary>
	/// Card counterpart of ShowItemFullMessage, using texts 702 to 704.
	/// </summary>
	public static void ShowCardFullMessage()
	{
		ButtonParam extendButton = new ButtonParam();
		extendButton.buttonText = ConstDataUtil.GetUIText(703);
		extendButton.buttonCallback = ExtendCardClickHandler;
		ButtonParam funcButton = new ButtonParam();
		funcButton.buttonText = ConstDataUtil.GetUIText(704);
		funcButton.buttonCallback = CardFuncBtnClickHandler;
		ShowMessage(new MessageBoxShower(ConstDataUtil.GetUIText(702), new ButtonParam[]{funcButton, extendButton}), true, false);
	}

	/// <summary>
	/// Items are checked before cards, so when both are full only the item box appears. With
	/// bCheckExceed the test is strictly above the maximum; otherwise each module's IsFull is used.
	/// Returns true whenever a box was shown.
	/// </summary>
	public static bool CheckCapacityFull(bool bCheckExceed = true)
	{
		bool itemFull = bCheckExceed
			? ModuleBase<ItemModule>.Instance.ItemNum > ModuleBase<ItemModule>.Instance.MaxItemNum
			: ModuleBase<ItemModule>.Instance.IsFull;
		if (itemFull)
		{
			ShowItemFullMessage();
			return true;
		}
		bool cardFull = bCheckExceed
			? ModuleBase<CardModule>.Instance.CardNum > ModuleBase<CardModule>.Instance.MaxCardNum
			: ModuleBase<CardModule>.Instance.IsFull;
		if (cardFull)
		{
			ShowCardFullMessage();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Closes all popups before opening the card function page; the item handler below opens its
	/// page without that step.
	/// </summary>
	private static void CardFuncBtnClickHandler(GameObject go)
	{
		Singleton<UIManager>.Instance.CloseAllPopup(true);
		Singleton<UIManager>.Instance.OpenNewPage(UIName.CardFuncList, null, true);
	}

	private static void ItemFuncBtnClickHandler(GameObject go)
	{
		Singleton<UIManager>.Instance.OpenNewPage(UIName.ItemFuncList, null, true);
	}

	private static void ExtendItemClickHandler(GameObject go)
	{
		ShowExtendItemMessage(ExtendResponseHandler);
	}
	
	private static void ExtendCardClickHandler(GameObject go)
	{
		ShowExtendCardMessage(ExtendResponseHandler);
	}

	/// <summary>
	/// Runs after every extend outcome, including the cancel and shortage exits that pass null, so
	/// the full box reappears while a count still exceeds its maximum.
	/// </summary>
	private static void ExtendResponseHandler(ServerServiceEvent evt)
	{
		CheckCapacityFull(true);
	}
	#endregion
}
