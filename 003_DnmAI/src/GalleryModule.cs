/*
 * Keeps a fragment count per gallery id. The counts are seeded from saved player data at Startup,
 * refreshed from the server with the last update time, and replaced by materialize replies and
 * direct updates. NotifyCount turns these counts into how many whole items the fragments can pay
 * for, using each gallery's n_SCRAP cost from the const table. NotifyCountChangedEvent tells
 * listeners that this number may have moved. SaveGalleryData writes the map and the update time
 * back into local data; only the server refresh calls it here.
 */
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Card;
using DivinaMProtocol.Common;
using Galnevia.Common;
using System;

public sealed class GalleryModule : ModuleBase<GalleryModule>,INotifyCounter {

	private int galleryUpdateTime;
	
	private Dictionary<int,short> dicGallery = new Dictionary<int, short>();//<gallery_id,fragment>
	
	public event Action<bool,long> MaterializeResopnseEvent;
	public event Action NotifyCountChangedEvent;
	
	/// <summary>
	/// Sums the integer quotient of fragments by n_SCRAP over every gallery, so 7 fragments at
	/// n_SCRAP 3 add 2. Galleries with no const row or a zero cost are skipped, which also avoids
	/// dividing by zero.
	/// </summary>
	public int NotifyCount {
		get {
			if (dicGallery == null) return 0;
			var count = 0;
			foreach (var data in dicGallery) {
				var galleryData = ConstDataReader.Instance.GetRow<IIIUSTRATIONS>((int)ConstDataTables.GALLERY,data.Key);
				if (galleryData == null) continue;
				if (galleryData.n_SCRAP == 0) continue;
				count += data.Value / galleryData.n_SCRAP;
			}
			return count;
		}
	}
	
	public override void Initialize () {
		
	}
	
	public override void Startup () {
		var galleryFragments = ModuleBase<PlayerDataModule>.Instance.LocalData.GalleryFragment;
		if (galleryFragments == null) return;
		foreach (var key in galleryFragments) {
			dicGallery[Convert.ToInt32(key.Key)] = key.Value;
		}
		galleryUpdateTime = ModuleBase<PlayerDataModule>.Instance.LocalData.GalleryUpdateTime;
	}
	
	public void GetGalleryDataFromServer(Action OnGalleryDataUpdated = null) {
		var req = new GalleryDataReq();
		req.m_nUpdateTime = galleryUpdateTime;
		Singleton<GameServerService>.Instance.SendCommand(req, evt => {
			if (evt.data != null) {
				if (evt.data is GalleryDataRes) {
					var res = evt.data as GalleryDataRes;
					if (res != null) {
						// The update time is taken and the save below runs even when m_GalleryList
						// is null, so the stored time advances on an empty reply.
						galleryUpdateTime = res.m_nUpdateTime;
						if (res.m_GalleryList != null) {
							foreach (var gallery in res.m_GalleryList) {
								if (dicGallery.ContainsKey(gallery.m_iGalleryID)) {
									dicGallery[gallery.m_iGalleryID] = gallery.m_iFragment;
								} else {
									dicGallery.Add(gallery.m_iGalleryID,gallery.m_iFragment);
								}
							}
							if (NotifyCountChangedEvent != null) {
								NotifyCountChangedEvent();
							}
						}
						SaveGalleryData();
					}
				}
			}
			if (OnGalleryDataUpdated != null) {
				OnGalleryDataUpdated();
			}
		});
	}
	
	public void SaveGalleryData() {
		ModuleBase<PlayerDataModule>.Instance.LocalData.GalleryUpdateTime = galleryUpdateTime;
		if (dicGallery != null && dicGallery.Count > 0) {
			var tempDic = new Dictionary<string, short>(StringComparer.Ordinal);//強制使用區分大小寫的比較器
			foreach (var gallery in dicGallery) {
				tempDic.Add(gallery.Key.ToString(), gallery.Value);
			}
			if (tempDic != null && tempDic.Count > 0) {
				ModuleBase<PlayerDataModule>.Instance.LocalData.GalleryFragment = tempDic;
			}
		}
	}
	
	public Dictionary<int,short> CloneGalleryFragment() {
		var result = new Dictionary<int, short>();
		foreach (var data in dicGallery) {
			result.Add(data.Key, data.Value);
		}
		return result;
	}
	
	/// <summary>
	/// Maps the card to its gallery and replaces that gallery's count rather than adding to it.
	/// Nothing is saved and no event is raised.
	/// </summary>
	public void UpdateCardFragment(int cardID,short fragment) {
		var galleryID = ConstDataUtil.GetGalleryIDFromCard(cardID);
		UpdateGalleryFragment(galleryID,fragment);
	}
	
	public void UpdateGalleryFragment(int galleryID,short fragment) {
		if (!dicGallery.ContainsKey(galleryID)) {
			dicGallery.Add(galleryID,fragment);
		} else {
			dicGallery[galleryID] = fragment;
		}
	}
	
	/// <summary>
	/// Returns -1 for a gallery never seen, which callers can tell apart from a known gallery
	/// holding 0 fragments.
	/// </summary>
	public int GetFragmentByGalleryID(int galleryID) {
		if (dicGallery.ContainsKey(galleryID)) {
			return dicGallery[galleryID];
		} else {
			return -1;
		}
	}
	
	public int GetFragmentByCardID(int cardID) {
		return GetFragmentByGalleryID(ConstDataUtil.GetGalleryIDFromCard(cardID));
	}
	
	public void MaterializeCard(int galleryID) {
		var req = new GalleryMaterializeReq();
		req.m_iGalleryID = galleryID;
		Singleton<GameServerService>.Instance.SendCommand(req, MaterilizeResponse);
	}
	
	public void MaterilizeResponse(ServerServiceEvent evt) {
		if (evt.data != null) {
			if (evt.data is GalleryMaterializeRes) {
				GalleryMaterializeRes res = evt.data as GalleryMaterializeRes;
				// On success the event fires before the count is replaced with m_iRemainScrap, so
				// a listener reading the count inside its handler still sees the old value.
				if (res != null && res.iResultValue == Response_Result.success_Materialize) {
					if (MaterializeResopnseEvent != null) {
						MaterializeResopnseEvent(true,res.m_iNewCardUniqueID);
					}
					
					if (dicGallery.ContainsKey(res.m_iGalleryID)) {
						dicGallery[res.m_iGalleryID] = res.m_iRemainScrap;
					} else {
						dicGallery.Add(res.m_iGalleryID,res.m_iRemainScrap);
					}
					
					if (NotifyCountChangedEvent != null) {
						NotifyCountChangedEvent();
					}
				} else {
					if (MaterializeResopnseEvent != null) {
						MaterializeResopnseEvent(false,res.m_iNewCardUniqueID);
					}
					DNMTools.ShowMessage((int)res.iResultValue);
				}
			}
		}
	}
}
