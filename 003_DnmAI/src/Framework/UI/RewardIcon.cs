using DivinaMProtocol;
using UnityEngine;

/// <summary>
/// Icon of one reward: items, cards and gallery fragments show their texture icon (itemIcon),
/// currencies their sprite (normalSprite), with the count on numberLabel and, when asked, the
/// rarity on intensitySprite.
/// </summary>
public class RewardIcon : MonoBehaviour
{
	public DNMIcon itemIcon;
	public UISprite normalSprite;
	public UISprite fragmentSprite;
	public UISprite intensitySprite;
	public UILabel numberLabel;

	/// <summary>Items, cards and fragments take value as their ID; currencies as the amount.</summary>
	public void Load(REWARD_ICON_TYPE type, int value)
	{
		if (IsTextureType(type))
			Show(type, value, -1, 0);
		else
			Show(type, 0, -1, value);
	}

	public void Load(REWARD_ICON_TYPE type, int id, int number)
	{
		Show(type, id, -1, number);
	}

	public void Load(REWARD_ICON_TYPE type, GachaResultListItemRenderer.GachaResultData data, int amount)
	{
		Show(type, data.ItemID, data.ItemTextureID, amount);
	}

	/// <summary>Shows the rarity of a card or item; other types hide it.</summary>
	public void ShowIntensitySprite(REWARD_ICON_TYPE type, int intensity)
	{
		if (intensitySprite == null)
			return;
		bool shown = type == REWARD_ICON_TYPE.Card || type == REWARD_ICON_TYPE.Item;
		if (shown)
			intensitySprite.spriteName = ConstDataUtil.GetIntensityIconNameWithBG(intensity);
		NGUITools.SetActive(intensitySprite.gameObject, shown);
	}

	/// <summary>Releases the texture and hides every part.</summary>
	public void Unload()
	{
		if (itemIcon != null)
		{
			itemIcon.Clean();
			NGUITools.SetActive(itemIcon.gameObject, false);
		}
		SetActive(normalSprite, false);
		SetActive(fragmentSprite, false);
		SetActive(intensitySprite, false);
		if (numberLabel != null)
			numberLabel.text = string.Empty;
	}

	private static bool IsTextureType(REWARD_ICON_TYPE type)
	{
		return type == REWARD_ICON_TYPE.Item || type == REWARD_ICON_TYPE.Card || type == REWARD_ICON_TYPE.GalleryFragment;
	}

	private static string GetSpriteName(REWARD_ICON_TYPE type)
	{
		switch (type)
		{
			case REWARD_ICON_TYPE.Gold: return "U_MAIN_025_FUN_01";
			case REWARD_ICON_TYPE.Diamond: return "U_MAIN_025_FUN_02";
			case REWARD_ICON_TYPE.Friend_Point: return "U_MAIN_025_FUN_03";
			case REWARD_ICON_TYPE.Action_Point: return "U_MAIN_001_FUN_43";
			default: return null;
		}
	}

	private static void SetActive(Component part, bool state)
	{
		if (part != null)
			NGUITools.SetActive(part.gameObject, state);
	}

	private void Show(REWARD_ICON_TYPE type, int id, int textureID, int number)
	{
		Unload();
		if (IsTextureType(type))
		{
			if (itemIcon != null)
			{
				NGUITools.SetActive(itemIcon.gameObject, true);
				if (type == REWARD_ICON_TYPE.Item)
				{
					itemIcon.Type = DNMIcon.IconType.ITEM;
					itemIcon.UpdateValue(id);
				}
				else
				{
					itemIcon.Type = DNMIcon.IconType.CARD;
					itemIcon.UpdateValue(id, textureID);
				}
			}
			SetActive(fragmentSprite, type == REWARD_ICON_TYPE.GalleryFragment);
		}
		else
		{
			string spriteName = GetSpriteName(type);
			if (normalSprite != null && spriteName != null)
			{
				normalSprite.spriteName = spriteName;
				NGUITools.SetActive(normalSprite.gameObject, true);
			}
		}
		if (numberLabel != null)
		{
			numberLabel.text = number > 0 ? number.ToString() : string.Empty;
			NGUITools.SetActive(numberLabel.gameObject, number > 0);
		}
	}
}

/// <summary>Reward icon loaded by the protocol's exchange type, as achievements give rewards.</summary>
public class ExchangeIcon : RewardIcon
{
	public void Load(ExchangeType type, int value)
	{
		Load(DNMTools.ConvertExchangeTypeToRewardIconType(type), value);
	}
}
