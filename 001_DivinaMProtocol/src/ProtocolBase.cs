using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol
{
	/// <summary>
	/// Marker of everything that goes over the wire: DefaultSerializer&lt;ICommand&gt; registers every
	/// concrete class that implements it, requests and responses alike.
	/// </summary>
	public interface ICommand
	{
	}

	/// <summary>
	/// Compression each server link asks its serializer for; the numbers are those of
	/// DefaultSerializer&lt;T&gt;.CryptorType.
	/// </summary>
	public enum CRYPTOR_TYPE : byte
	{
		ENUM_LOGIN = 1,		// GZIP
		ENUM_GAME = 1,		// GZIP
	}

	/// <summary>
	/// Base of every request; the game server stamps its session token on it.
	/// </summary>
	public abstract class Request : ICommand
	{
		[DefaultValue(null), JsonName("_a")]
		public string Token;
	}

	/// <summary>
	/// Base of every reply: the result code and the server's running response number (0 = none).
	/// </summary>
	public abstract class Response : ICommand
	{
		[DefaultValue(Response_Result.Default), JsonName("_r")]
		public Response_Result iResultValue;

		[DefaultValue(0), JsonName("_i")]
		public int iResponseID;
	}

	/// <summary>
	/// Request to the game server.
	/// </summary>
	public abstract class GameServerReq : Request
	{
		/// <summary>
		/// The player columns (PLAYER_DB_COLUMN bits) the server loads for this request; none by default.
		/// </summary>
		public virtual long GetDBflag()
		{
			return (long)PLAYER_DB_COLUMN.NONE;
		}
	}

	/// <summary>
	/// Game-server request sent as a fresh instance that carries only the token and the
	/// RSA-encrypted JSON of the original.
	/// </summary>
	public abstract class eGameServerReq : GameServerReq
	{
		[DefaultValue(null), JsonName("_e")]
		public string encryptedData;
	}

	/// <summary>
	/// Reply of the game server: besides its own fields it carries the changes the request made to
	/// the player's data, which the modules apply in UpdateSyncData.
	/// </summary>
	public abstract class GameServerRes : Response
	{
		[DefaultValue(0), JsonName("_v")]
		public int ResourceVersionAndroid;

		[DefaultValue(null), JsonName("_p")]
		public NotifyPlayInfo PlayerNotifyInfo;

		[DefaultValue(null), JsonName("_q")]
		public NotifyPlayPVPInfo PlayerPVPNotifyInfo;

		[DefaultValue(null), JsonName("_c")]
		public MutipleNotifyInfo<NotifyCardInfo, long> CardNotifyInfo;

		[DefaultValue(null), JsonName("_t")]
		public MutipleNotifyInfo<NotifyItemInfo, long> ItemNotifyInfo;

		[DefaultValue(null), JsonName("_g")]
		public MutipleNotifyInfo<NotifyGalleryInfo, int> GalleryNotifyInfo;

		[DefaultValue(null), JsonName("_h")]
		public MutipleNotifyInfo<Achievement.NotifyAchievementInfo, int> AchievementNotifyInfo;

		[DefaultValue(null), JsonName("_k")]
		public MutipleNotifyInfo<Achievement.NotifyAchievementCounter, int> AchievementCounterNotifyInfo;
	}

	/// <summary>
	/// Whether the player has looked at a card obtained (REC: received, not yet seen; GET: seen).
	/// </summary>
	public enum CardGetStatusType : short
	{
		REC = 0,
		GET = 1,
	}

	/// <summary>
	/// Kinds of diamond-store product (DiamondGoodsData.productType and addedProductType).
	/// </summary>
	public enum ShopProductType : byte
	{
		Diamond = 0,
		/// <summary>A VIP service (month card); the product type is also the AddedServiceData type.</summary>
		VIP_VALIDATE = 1,
	}
}

namespace DivinaMProtocol.Common
{
	/// <summary>
	/// Changes of one record: value by change kind, the kind written as its ToString (an enum
	/// member's name, or a number).
	/// </summary>
	[Serializable]
	public class NotifyInfo<T>
	{
		[DefaultValue(null), JsonName("_a")]
		public Dictionary<string, T> dicNotifyInfo;

		/// <summary>
		/// A later value of the same kind replaces the earlier one.
		/// </summary>
		public void Add(object type, T value)
		{
			if (dicNotifyInfo == null)
				dicNotifyInfo = new Dictionary<string, T>();
			dicNotifyInfo[type.ToString()] = value;
		}
	}

	/// <summary>
	/// Equipment slots of a card; the numbers are the slot bits of ItemType.
	/// </summary>
	public static class EquipmentPart
	{
		public enum Identity
		{
			HEAD = 1,
			BODY = 2,
			ARM = 4,
			FEET = 8,
			RING = 16,
			WEAPON = 32,
			ABILITY1 = 64,
			ABILITY2 = 128,
		}
	}

	/// <summary>
	/// Start and end of an activity as packed yyyyMMddHH numbers (negative = disabled), and how it starts.
	/// </summary>
	[Serializable]
	public class ActivityBase
	{
		[DefaultValue(0), JsonName("_b")]
		public int m_iBeginTime;

		[DefaultValue(0), JsonName("_e")]
		public int m_iEndTime;

		/// <summary>ActivityStartType as a byte.</summary>
		[DefaultValue((byte)0), JsonName("_s")]
		public byte m_iStartType;

		public ActivityBase()
		{
		}

		public ActivityBase(ActivityBase data)
		{
			m_iBeginTime = data.m_iBeginTime;
			m_iEndTime = data.m_iEndTime;
			m_iStartType = data.m_iStartType;
		}
	}
}
