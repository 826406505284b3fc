/*
 * Plays a gacha reveal sequence as a UI view: it fades in, loads and clones scene, egg, spoon, toy
 * and effect prefabs, then drives a chain of toy and spoon animation clips whose events are sent
 * back by name to handler methods found through reflection. Screen clicks are also sent by name,
 * built from the current PlayAnimationState, so the enum names, clip names and handler method
 * names must stay in step. After the spoon knocks the egg, an egg effect picked by result
 * intensity plays, and for card results each card's 3D actor is shown in turn, each waiting for a
 * click. Ending, by finishing, skipping or any error through ErrorToEnd, fades out, restores
 * camera and touch layers, hides the view with the callback given to Show, and releases all cloned
 * objects and loaded assets. It also keeps a copy of the gallery fragment map so new cards can be
 * told apart from owned ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Reflection;
using DivinaMProtocol;
using DivinaMProtocol.Gacha;

public class GachaEffectController : UIView
{
    /// <summary>
    /// Byte values go into the egg texture path ("egg_0{0}") and into the EggTypeFXEffect_{0}
    /// method name, so Golden = 4 loads "egg_04" and calls EggTypeFXEffect_4.
    /// </summary>
    public enum EggType : byte
    {
        Common = 1,
        Blue,
        Silver,
        Golden,
    }

    /// <summary>
    /// Byte values are appended to "Toy 0" to form clip names, e.g. GrabEggFalling = 2 gives "Toy
    /// 02"; the numbering must match the clips in the toy prefab.
    /// </summary>
    public enum ToyState : byte
    {
        Raise = 1,
        GrabEggFalling,
        FlyBesideEgg,
        WaitingSpoon,
        Shock,
        Happy
    }

    /// <summary>
    /// Byte values are appended to "Spoon" to form clip names, so Raise is "Spoon0" and Knock is
    /// "Spoon2", which are also the handler names Spoon0_Finished and Spoon2_Finished.
    /// </summary>
    public enum SpoonState : byte
    {
        Raise = 0,
        Waiting,
        Knock
    }

    public enum GachaType : byte
    {
        None = 0,
        Card = 1,
        Item = 2
    }

    /// <summary>
    /// ToString of these names builds click handler names such as OnScreenClick_WaitSpoonKnock;
    /// renaming a member silently disables its handler.
    /// </summary>
    public enum PlayAnimationState : byte
    {
        None = 0,
        WaitSpoonKnock = 1,
        WaitSpoonKnockStateFinished = 2,
        WaitUserCheckGetGachaResult = 3,
        WaitUserCheckGetGachaResultFinished = 4,
    }
	
	static string EggPrefabPath = AssetHelper.GetGachaEffectPath("Egg");
    public static string ScenePrefabPath = AssetHelper.GetGachaEffectPath("DS_GACHA");
	static string SpoonPrefabPath = AssetHelper.GetGachaEffectPath("Spoon");
	static string ToyPrefabPath = AssetHelper.GetGachaEffectPath("Toy");
    public static string WaterPrefabPath = AssetHelper.GetFX("DS_GACHA_FX");
	static string GachaResultOnTheStageFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_4");
	static string OverSilverEggShowUpFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_3");
	static string OverSilverEggBlowUpFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_2");
	static string CommonEggBlowUpFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_1");
	static string SpoonKnockToEggFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_5");
	static string SurpriseFXPrefabPath = AssetHelper.GetFX("U_MAIN_020_FX_6");
	static string WhiteScreenFXPrefabPath = AssetHelper.GetFX("White");
	static string EggTexturePathStringFormat = AssetHelper.GetGachaEffectPath("egg_0{0}");
	static string RankShowUpPrefabPathStringFormat = AssetHelper.GetFX("U_MAIN_020_FX_{0}");
	/// <summary>
	/// Local position the toy is reset to before its Raise clip; after Raise finishes it is moved
	/// to ToyObjAfterRaisePostion.
	/// </summary>
	static Vector3 ToyObjInitialPosition = new Vector3(0, -1, 5);
	static Vector3 ToyObjAfterRaisePostion = new Vector3(0, -0.3f, 0);
	/// <summary>
	/// Local position and scale given to each card actor's container under Root3DObj.
	/// </summary>
	static Vector3 CardGachaActorPosition = new Vector3(0, 1.75f, 0);
    static Vector3 CardGachaActorScale = new Vector3(0.5f, 0.5f, 1);

    MultiLoader Loader = new MultiLoader();
    Dictionary<int, short> dicGallery;

    /// <summary>
    /// One card result on stage: its container object, the card, the rank effect path built from
    /// its intensity, and the loader that fills in its 3D model.
    /// </summary>
    class GachaResultObjData
    {
        public GameObject ResultObj;
        public BaseCard card;
        public string RankFXPath;

        public Actor3DLoader Loader;
    }

	/// <summary>
	/// Card results win over item results when both lists hold entries; both empty gives None,
	/// which skips card actors and ends right after the egg breaks.
	/// </summary>
	GachaType CurrentGachaType 
	{
		get 
		{
			if (CurrentCardGachaResultList.Count > 0)
			{
				return GachaType.Card;
			}
			if (CurrentItemGachaResultList.Count > 0)
			{
				return GachaType.Item;
			}
			return GachaType.None;;
		}
	}

	GameObject ToyFXEggObj { get; set; }
	Animation ToyAnimation { get; set; }
	AnimationClip[] ToyOriginalAnimationClips { get; set; }
	Animation SpoonAnimation { get; set; }
	AnimationClip[] SpoonOriginalAnimationClips { get; set; }
    PlayAnimationState CurrentAnimationState { get; set; }
    Vector3 Root3DObjOriginalPosition { get; set; }

    const string SHOCK_SOUND_NAME = "U_MAIN_020_FX_06";
    const string START_SOUND_NAME = "U_MAIN_020_START";
    const string GACHA_BGM = "U_MAIN_020_BACKGROUND";
    const string BROKEN_SOUND = "U_MAIN_020_FX_01";

    /// <summary>
    /// Must run before UpdateGalleryFragment or MakeCardIsReterived, which index dicGallery without
    /// a null check.
    /// </summary>
    public void BackupGalleryFragment()
    {
        dicGallery = ModuleBase<GalleryModule>.Instance.CloneGalleryFragment();
    }

    /// <summary>
    /// A card counts as new when its gallery ID is missing from the copy or its fragment value is
    /// negative; with no copy taken it always reports false.
    /// </summary>
    public bool CheckIsNewCard(int cardID)
    {
        if (dicGallery == null)
        {
            return false;
        }

        int galleryId = ConstDataUtil.GetGalleryIDFromCard(cardID);
        return !dicGallery.ContainsKey(galleryId) || dicGallery[galleryId] < 0;
    }

    /// <summary>
    /// Writing fragment 0 makes later CheckIsNewCard calls return false for this card, since 0 is
    /// not negative.
    /// </summary>
    public void MakeCardIsReterived(int cardID)
    {
        int galleryId = ConstDataUtil.GetGalleryIDFromCard(cardID);
        UpdateGalleryFragment(galleryId, 0);
    }

    /// <summary>
    /// Inserts or overwrites the value for this gallery ID in the copy taken by
    /// BackupGalleryFragment.
    /// </summary>
    public void UpdateGalleryFragment(int galleryID, short fragment)
    {
        if (dicGallery.ContainsKey(galleryID))
        {
            dicGallery[galleryID] = fragment;
        }
        else
        {
            dicGallery.Add(galleryID, fragment);
        }
    }

    /// <summary>
    /// Z position given to the white screen effect between cards.
    /// </summary>
    const float DEFAULT_LIGHT_DEPTH = -8.0f;

    public GameObject Root3DObj;
    public GameObject Root2DObj;
    public GameObject FullScreenColliderObj;
    public GameObject SkipButtonObj;
    public UIEffect FadeEffect;
    public UIEffect Root2DFadeEffect;

	// Editor Vars Verification
	bool EditorVarsCheck()
	{
		if (Root3DObj == null)
		{
			return ErrorLog("Root3DObj == null");
		}
		if (Root2DObj == null)
		{
			return ErrorLog("Root2DObj == null");
		}
		if (FullScreenColliderObj == null)
		{
			return ErrorLog("FullScreenColliderObj == null");
		}
		if (SkipButtonObj == null)
		{
			return ErrorLog("SkipButtonObj == null");
		}
		if (FadeEffect == null)
		{
			return ErrorLog("FadeEffect == null");
		}
		if (Root2DFadeEffect == null)
		{
			return ErrorLog("Root2DFadeEffect == null");
		}

		return true;
	}

	/// <summary>
	/// Logs a warning and returns false so callers can write "return ErrorLog(...)" in a bool
	/// method.
	/// </summary>
	bool ErrorLog(string errorLog)
	{
		Debug.LogWarning(errorLog);
		return false;
	}
	
	void SetActiveSelf(GameObject obj, bool isActive)
	{
		obj.SetActive(isActive);
	}
	
	/// <summary>
	/// Finds the NGUI camera that draws originalLayer and makes it draw and receive events only on
	/// newlayer, replacing its whole mask; returns false if no camera draws that layer.
	/// </summary>
	bool Change2DCameraLayer(int originalLayer, int newlayer)
	{
		UICamera camera = UICamera.FindCameraForLayer(originalLayer);
		if (camera == null)
		{
			return ErrorLog("can't find camera layer = " + originalLayer);
		}
		
		camera.camera.cullingMask = 1 << newlayer;
		camera.eventReceiverMask = 1 << newlayer;
		
		return true;
	}
	
	/// <summary>
	/// Sets the layer of direct children only; the object itself and deeper descendants keep their
	/// layers.
	/// </summary>
	void ChangeObjLayer(GameObject obj, int layer)
	{
		foreach (Transform child in obj.transform)
		{
			child.gameObject.layer = layer;
		}
	}
	
	/// <summary>
	/// Hooks the callback as a one-shot onFinished handler on every TweenNull on the object;
	/// returns false when there are none, so callers can fire the step themselves.
	/// </summary>
	bool FindTweenNullAndSetCallback(GameObject obj, EventDelegate.Callback callback)
	{
		TweenNull[] tweenNulls = obj.GetComponents<TweenNull>();
		if (tweenNulls.Length <= 0)
		{
			return false;
		}
		
		foreach (var tween in tweenNulls)
		{
			EventDelegate.Add(tween.onFinished, callback, true);
		}
		
		return true;
	}

	public GachaRes CurrentGachaRes { get; protected set; }

    Action<UIView> OnEffectFinishedCallback { get; set; }
	
	/// <summary>
	/// Records Root3DObj's starting position so InitialAnimation can reset it after the tween moves
	/// it, wires the click handlers, and keeps the view inactive until shown.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		if (Root3DObj != null)
		{
			Root3DObjOriginalPosition = Root3DObj.transform.localPosition;
		}
		
		if (FullScreenColliderObj != null)
		{
			UIEventListener.Get(FullScreenColliderObj).onClick = OnScreenClick;
		}
		
		if (SkipButtonObj != null)
		{
			UIEventListener.Get(SkipButtonObj).onClick = OnSkipButtonClick;
		}
		
		SetActiveSelf(cachedGameObject, false);
	}

	/// <summary>
	/// The callback is held back from base.Show and passed to Hide only after the whole effect and
	/// hide fades finish; a failed check ends through ErrorToEnd without showing.
	/// </summary>
	public override void Show(object data = null, Action<UIView> callback = null, bool useTransition = true)
	{
        Debug.Log("Enter override show");
		CurrentGachaRes = data as GachaRes;
		OnEffectFinishedCallback = callback;
		
		if (!BeforeShowCheck())
		{
			ErrorToEnd("BeforeShowCheck failed");
			return;
		}
		
		ParseGachaResult();
		
		base.Show(data, null, useTransition);
	}

    /// <summary>
    /// Fails on missing inspector references, a missing response, a null result list or an empty
    /// one.
    /// </summary>
    bool BeforeShowCheck()
	{
		if (!EditorVarsCheck())
		{
			return ErrorLog("Editor vars check fail.");
		}
		
		if (CurrentGachaRes == null)
		{
			return ErrorLog("CurrentGachaRes = null.");
		}
		
		if (CurrentGachaRes.gachaResultList == null)
		{
			return ErrorLog("CurrentGachaRes result list = null.");
		}
		
		if (CurrentGachaRes.gachaResultList.Count <= 0)
		{
			return ErrorLog("gacha result is empty");
		}
		
		return true;
	}

    /// <summary>
    /// Filled by ParseGachaResult and emptied only in DestroyGachaResultResource, so they hold one
    /// run's results at a time.
    /// </summary>
    List<BaseCard> CurrentCardGachaResultList = new List<BaseCard>();
    List<BaseItem> CurrentItemGachaResultList = new List<BaseItem>();

	/// <summary>
	/// Splits server results by type; unknown types and IDs for which no card or item can be
	/// created are dropped without error.
	/// </summary>
	void ParseGachaResult()
	{
		foreach(var result in CurrentGachaRes.gachaResultList)
		{
			switch(result.type)
			{
			case DivinaMProtocol.GachaType.Card:
				BaseCard baseCard = BaseCard.CreateBaseItem(result.id);
				if (baseCard != null)
				{
					CurrentCardGachaResultList.Add(baseCard);
				}
				break;
			case DivinaMProtocol.GachaType.Item:
				BaseItem baseItem = BaseItem.CreateBaseItem(result.id);
				if (baseItem != null)
				{
					CurrentItemGachaResultList.Add(baseItem);
				}
				break;
			}
		}
	}
	
	protected override void OnShowLater()
	{
        Debug.Log("Enter override OnShowLater");
		base.OnShowLater();
		
		ShowFadeIn();
	}
	
	/// <summary>
	/// Stops any card voice still playing when the view starts to hide.
	/// </summary>
	protected override void OnHide()
	{
        DNMTools.StopVoice();
	}
	
	/// <summary>
	/// Frees everything once the hide has finished.
	/// </summary>
	protected override void OnHideLater()
	{
        Debug.Log("enter OnHideLater");
		base.OnHideLater();
		
		CloseResource();
	}
	
	void SetObjContainerActive(bool isActive)
	{
		SetActiveSelf(Root3DObj, isActive);
		SetActiveSelf(Root2DObj, isActive);
	}
	
	/// <summary>
	/// Keeps both roots hidden while the full-screen fade plays forward; loading starts only after
	/// it completes.
	/// </summary>
	void ShowFadeIn()
	{
		SetObjContainerActive(false);
		SetActiveSelf(FadeEffect.gameObject, true);
		
		FadeEffect.IsReverse = false;
		FadeEffect.Execute(OnShowFadeInFinished);

        Debug.Log("Enter ShowFadeIn");
	}
	
	void OnShowFadeInFinished(IOperation operation)
	{
        Debug.Log("enter OnShowFadeInFinished");
		SetObjContainerActive(true);
		
		LoadAssetData();
	}
	
	/// <summary>
	/// Moves the 2D camera and touch icons onto Root2DObj's layer so the 2D roots draw and take
	/// input on that layer, then plays Root2DFadeEffect in reverse and starts the animation when it
	/// completes.
	/// </summary>
	void ShowFadeOut()
	{
        Debug.Log("enter ShowFadeOut");
		SetActiveSelf(FadeEffect.gameObject, false);
		
		if (!Change2DCameraLayer(cachedGameObject.layer, Root2DObj.layer))
		{
			ErrorToEnd("can't change camera layer");
			return;
		}
        ChangeTouchManagerLayer(Root2DObj.layer);
        SetActiveSelf(Root2DFadeEffect.gameObject, true);
		
		Root2DFadeEffect.IsReverse = true;
		Root2DFadeEffect.Execute(OnShowFadeOutFinished);
	}
	
	void OnShowFadeOutFinished(IOperation operation)
	{
        Debug.Log("enter OnShowFadeOutFinished");
		SetActiveSelf(Root2DFadeEffect.gameObject, false);
		
		PlayAnimation();
	}
	
	/// <summary>
	/// Start of the hide chain: Root2DFadeEffect forward, roots hidden, layers restored, FadeEffect
	/// reversed, then Hide.
	/// </summary>
	void HideFadeIn()
	{
        Debug.Log("enter HideFadeIn");
        SetActiveSelf(Root2DFadeEffect.gameObject, true);
		
		Root2DFadeEffect.IsReverse = false;
		Root2DFadeEffect.Execute(OnHideFadeInFinished);
	}
	
	void OnHideFadeInFinished(IOperation operation)
	{
        Debug.Log("enter OnHideFadeInFinished");
		SetObjContainerActive(false);
		
		HideFadeOut();
	}
	
	/// <summary>
	/// Reverses the layer change made in ShowFadeOut before the last fade.
	/// </summary>
	void HideFadeOut()
	{
        Debug.Log("enter HideFadeOut");
		SetActiveSelf(Root2DFadeEffect.gameObject, false);
		
		Change2DCameraLayer(Root2DObj.layer, cachedGameObject.layer);
        ChangeTouchManagerLayer(cachedGameObject.layer);
        SetActiveSelf(FadeEffect.gameObject, true);

		FadeEffect.IsReverse = true;
		FadeEffect.Execute(OnHideFadeOutFinished);
	}
	
	void OnHideFadeOutFinished(IOperation operation)
	{
        Debug.Log("enter OnHideFadeOutFinished");
		SetActiveSelf(FadeEffect.gameObject, false);
		
		Hide(false, OnEffectFinishedCallback);
	}
	
	/// <summary>
	/// Frees resources also when the object is destroyed without going through the hide path.
	/// </summary>
	protected virtual void OnDestroy()
	{
		CloseResource();
	}
	
	/// <summary>
	/// Order matters: result objects and animation clips are released while the cloned prefabs
	/// still exist, and the loader is unloaded last, after nothing uses its cached assets.
	/// </summary>
	void CloseResource()
	{
		RemoveLoaderCallback();
		DestroyGachaResultResource();
		RemoveAnimationEvent();
		DestroyClonedAssetData();
		ResetNeedCheckVar();
		Loader.UnloadAndStop(true);
	}
	
	void ResetNeedCheckVar()
	{
		ToyFXEggObj = null;
		LastGachaResultObjData = null;
		TempGachaResultObjList = null;
	}
	
	/// <summary>
	/// Unloads each card actor's loader and destroys its container before emptying both result
	/// lists.
	/// </summary>
	void DestroyGachaResultResource()
	{
		if (CurrentGachaResultObjList.Count > 0)
		{
			foreach (var resultObjData in CurrentGachaResultObjList)
			{
				resultObjData.Loader.Unload();
				Destroy(resultObjData.ResultObj);
			}
			CurrentGachaResultObjList.Clear();
		}
		
		CurrentCardGachaResultList.Clear();
		CurrentItemGachaResultList.Clear();
	}
	
	void DestroyClonedAssetData()
	{
		foreach (var clonedObj in ClonedPrefabObjMap.Values)
		{
			Destroy(clonedObj);
		}
		ClonedPrefabObjMap.Clear();
	}
	
	/// <summary>
	/// Puts the original clips back so the per-instance clips with added events are dropped, and
	/// clears the references so the next run clones afresh.
	/// </summary>
	void RemoveAnimationEvent()
	{
		ReplaceAnimationClipsToAnimation(SpoonAnimation, SpoonOriginalAnimationClips);
		SpoonAnimation = null;
		SpoonOriginalAnimationClips = null;
		
		ReplaceAnimationClipsToAnimation(ToyAnimation, ToyOriginalAnimationClips);
		ToyAnimation = null;
		ToyOriginalAnimationClips = null;
	}
	
	/// <summary>
	/// Returns false when nothing was set up, e.g. closing before InitialAnimation ran; each
	/// original clip replaces the same-named clone.
	/// </summary>
	bool ReplaceAnimationClipsToAnimation(Animation animation, AnimationClip[] originalAnimationClips)
	{
		if (animation == null)
		{
			return false;
		}
		
		foreach(AnimationClip orginalClip in originalAnimationClips)
		{
			animation.RemoveClip(orginalClip.name);
			animation.AddClip(orginalClip, orginalClip.name);
		}
		
		return true;
	}
	
	/// <summary>
	/// Unsubscribes so a later LoadAssetData does not add the handlers twice.
	/// </summary>
	void RemoveLoaderCallback()
	{
		Loader.OnComplete -= OnLoaderComplete;
		Loader.OnError -= OnLoaderError;
	}
	
	string EggTexturePath(EggType eggType)
	{
		return string.Format(EggTexturePathStringFormat, (byte)eggType);
	}
	
	/// <summary>
	/// Queues every prefab, effect, sound and material the sequence may need, including all four
	/// egg textures and the rank effects of card results, then shows the loading screen until
	/// OnLoaderComplete or OnLoaderError.
	/// </summary>
	void LoadAssetData()
	{
		Loader.OnComplete += OnLoaderComplete;
		Loader.OnError += OnLoaderError;
		
        Loader.AddRelativePath(AssetHelper.GetBGMPath(GACHA_BGM));

		Loader.AddRelativePath(ScenePrefabPath);
		Loader.AddRelativePath(WaterPrefabPath);
		Loader.AddRelativePath(EggPrefabPath);
		Loader.AddRelativePath(SpoonPrefabPath);
		Loader.AddRelativePath(ToyPrefabPath);
		Loader.AddRelativePath(OverSilverEggShowUpFXPrefabPath);
		Loader.AddRelativePath(OverSilverEggBlowUpFXPrefabPath);
		Loader.AddRelativePath(CommonEggBlowUpFXPrefabPath);
		Loader.AddRelativePath(SpoonKnockToEggFXPrefabPath);
		Loader.AddRelativePath(SurpriseFXPrefabPath);
		Loader.AddRelativePath(GachaResultOnTheStageFXPrefabPath);
		Loader.AddRelativePath(WhiteScreenFXPrefabPath);
		Loader.AddRelativePath(AssetHelper.GetSoundPath(SHOCK_SOUND_NAME));
		Loader.AddRelativePath(AssetHelper.GetSoundPath(START_SOUND_NAME));
		
		// Enum values come back boxed, so each is unboxed to byte and cast back to EggType; paths
		// already queued are skipped.
		Array eggTypeArray = Enum.GetValues(typeof(EggType));
		foreach(var eggType in eggTypeArray)
		{
			string path = EggTexturePath((EggType)(byte)eggType);
			if (Loader.ContainPath(path))
			{
				continue;
			}
			Loader.AddRelativePath(path);
		}

        AddCardGachaPathToLoader(Loader);

        Singleton<UIManager>.Instance.Open(UIName.Loading);

		Loader.Start();
	}

    /// <summary>
    /// Adds one rank effect path per card; returns false and adds nothing when the run is not a
    /// card gacha.
    /// </summary>
    bool AddCardGachaPathToLoader(MultiLoader loader)
	{
		if (CurrentGachaType != GachaType.Card)
		{
			return false;
		}
		
		foreach(var card in CurrentCardGachaResultList)
		{
			loader.AddRelativePath(RankFXPath(card.Data.n_INTENSITY));
		}

        return true;
	}

	/// <summary>
	/// Builds the rank effect path from the word ConstDataUtil gives for the intensity.
	/// </summary>
	string RankFXPath(int intensity)
	{
		return string.Format(RankShowUpPrefabPathStringFormat, ConstDataUtil.GetIntensityWord(intensity));
	}
	
	/// <summary>
	/// Builds the scene from the loaded assets; if that fails the effect ends at once instead of
	/// fading out.
	/// </summary>
	void OnLoaderComplete()
	{
        Singleton<UIManager>.Instance.Close(UIName.Loading);

		if (!InitialAnimation())
		{
			ErrorToEnd("InitialAnimation failed");
			return;
		}

		ShowFadeOut();
	}
	
	/// <summary>
	/// Stops the remaining loads and ends the effect with the error text.
	/// </summary>
	void OnLoaderError(string path, string errorLog)
	{
        Singleton<UIManager>.Instance.Close(UIName.Loading);

		Loader.Stop();
		ErrorToEnd(errorLog);
	}

	#region MapAndGetUtility
	/// <summary>
	/// Clones keyed by prefab path; each path is cloned once per run and the map is cleared in
	/// DestroyClonedAssetData.
	/// </summary>
	Dictionary<string, GameObject> ClonedPrefabObjMap = new Dictionary<string, GameObject>();
	List<GachaResultObjData> CurrentGachaResultObjList = new List<GachaResultObjData>();

	/// <summary>
	/// Steps depend on each other: animation events and ToyFXEggObj need the cloned spoon and toy.
	/// It then resets the scene so each run starts the same: results hidden, Root3DObj back at its
	/// start with its tween stopped, egg held by the toy's FX_Egg node, spoon and toy hidden.
	/// </summary>
	bool InitialAnimation()
	{
		if (!ClonedAssetData())
		{
			return ErrorLog("ClonedAssetData failed.");
		}
		
		if (!AddAnimationEvent())
		{
			return ErrorLog("AddAnimationEvent failed");
		}
		
		if (!CacheNeedCheckVar())
		{
			return ErrorLog("CacheNeedCheckVar failed");
		}
		
        if (!CreateCardGachaActorObj())
        {
            return ErrorLog("CreateCardGachaActorObj failed");
        }

		foreach(var gachaResultObjData in CurrentGachaResultObjList)
		{
			SetActiveSelf(gachaResultObjData.ResultObj, false);
		}
		
		Root3DObj.transform.localPosition = Root3DObjOriginalPosition;
		TweenPosition tween3DPosition = Root3DObj.GetComponent<TweenPosition>();
		if (tween3DPosition != null)
		{
			tween3DPosition.enabled = false;
		}
		
		GameObject EggObj = ClonedPrefabObjMap[EggPrefabPath];
		// The egg rides on the toy's FX_Egg node while the toy carries it; Toy_02_Finished moves
		// it back under Root3DObj. The prefab's own local position is reused because the clone was
		// made under Root3DObj.
		EggObj.transform.parent = ToyFXEggObj.transform;
		EggObj.transform.localPosition = (Loader.GetContentFromCache(EggPrefabPath) as GameObject).transform.localPosition;
		SetActiveSelf(EggObj, false);
		
		GameObject SpoonObj = ClonedPrefabObjMap[SpoonPrefabPath];
		SetActiveSelf(SpoonObj, false);
		
		SetActiveSelf(FullScreenColliderObj, false);
		ToyAnimation.transform.localPosition = ToyObjInitialPosition;
		SetActiveSelf(ToyAnimation.gameObject, false);
		
		CurrentAnimationState = PlayAnimationState.None;
		
		SetActiveSelf(FullScreenColliderObj, true);
        SetActiveSelf(SkipButtonObj, true);

		return true;
	}
	
	/// <summary>
	/// Stops at the first prefab that cannot be cloned.
	/// </summary>
	bool ClonedAssetData()
	{
		if (!AddClonedPrefabObjToMap(ScenePrefabPath, Root3DObj))
		{
			return false;
		}
		if (!AddClonedPrefabObjToMap(WaterPrefabPath, Root3DObj))
		{
			return false;
		}
		if (!AddClonedPrefabObjToMap(EggPrefabPath, Root3DObj))
		{
			return false;
		}
		if (!AddClonedPrefabObjToMap(SpoonPrefabPath, Root3DObj))
		{
			return false;
		}
		if (!AddClonedPrefabObjToMap(ToyPrefabPath, Root3DObj))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns true without cloning when the path is already mapped; a null clone means the loader
	/// did not cache that path.
	/// </summary>
	bool AddClonedPrefabObjToMap(string prefabPath, GameObject parent)
	{
		if (ClonedPrefabObjMap.ContainsKey(prefabPath))
		{
			return true;
		}
		
		GameObject prefabObj = AddClonedPrefabObj(prefabPath, parent);
		if (prefabObj == null)
		{
			return ErrorLog("Loader can't find path = " + prefabPath);
		}
		
		ClonedPrefabObjMap.Add(prefabPath, prefabObj);
		
		return true;
	}
	
	GameObject AddClonedPrefabObj(string prefabPath, GameObject parent)
	{
		return DNMTools.ClonePrefabToParent(GetLoaderContent<GameObject>(prefabPath), parent);
	}
	
	T GetLoaderContent<T>(string path) where T : class
	{
		return Loader.GetContentFromCache(path) as T;
	}
	
	const string ToyGrabEggObjName = "FX_Egg";
	
	/// <summary>
	/// Looks up the toy's FX_Egg node among all its descendants, inactive ones included; fails if
	/// the node is absent.
	/// </summary>
	bool CacheNeedCheckVar()
	{
		if (ToyFXEggObj == null)
		{
			GameObject toyPrefab = ClonedPrefabObjMap[ToyPrefabPath];
			ToyFXEggObj = DNMTools.FindGameObjectByName(toyPrefab.GetComponentsInChildren<Transform>(true), ToyGrabEggObjName);
			if (ToyFXEggObj == null)
			{
				return ErrorLog("can't find ToyFXEggObj");
			}
		}
		
		return true;
	}

	/// <summary>
	/// For each card, creates a container under Root3DObj with a child the Actor3DLoader fills in,
	/// showing the loading mark prefab meanwhile; loading starts here, so models may still be
	/// loading when a card is revealed. Non-card runs succeed with nothing created.
	/// </summary>
	bool CreateCardGachaActorObj()
	{
		if (CurrentGachaType != GachaType.Card)
		{
			return true;
		}
		
		// Loaded from a Resources folder, not through the MultiLoader, so it is not released by
		// Loader.UnloadAndStop.
		GameObject gachaindicatorPrefab = Resources.Load("GachaActorLoadingMark") as GameObject;
		
		foreach(var card in CurrentCardGachaResultList)
		{
			GameObject cardContainer = NGUITools.AddChild(Root3DObj);
			string actorPath = AssetHelper.GetModelPath(card.Data.s_MODEL);
			GameObject actorObj = NGUITools.AddChild(cardContainer);
			if (actorObj == null)
			{
                Destroy(cardContainer);
				return ErrorLog("Loader can't find path = " + actorPath);
			}
			
			Transform transform = cardContainer.transform;
			transform.localPosition = CardGachaActorPosition;
			transform.localScale = CardGachaActorScale;
			cardContainer.name = actorObj.name;
			actorObj.transform.localEulerAngles = new Vector3(0, -20, 0);
			
			Actor3DLoader loader = actorObj.AddComponent<Actor3DLoader>();
			loader.loadingPrefab = gachaindicatorPrefab;
			
			loader.AddExtraAsset(AssetHelper.GetVoicePath(card.Data.s_VOICE_1));
			loader.Load(card, false);
			
			CurrentGachaResultObjList.Add(
				new GachaResultObjData(){
					card = card, 
					ResultObj = cardContainer,
					RankFXPath = RankFXPath(card.Data.n_INTENSITY),
					Loader = loader
				});
		}
        return true;
	}
	
	/// <summary>
	/// Uses the first Animation found in each prefab, inactive children included. Clips are
	/// replaced with per-instance copies before events are added, so the events do not change the
	/// shared clip assets; the originals are kept for RemoveAnimationEvent.
	/// </summary>
	bool AddAnimationEvent()
	{
		if (SpoonAnimation == null)
		{
			GameObject SpoonObj = ClonedPrefabObjMap[SpoonPrefabPath];
			Animation[] SpoonAnimations = SpoonObj.GetComponentsInChildren<Animation>(true);
			if (SpoonAnimations.Length <= 0)
			{
				return ErrorLog("No animations in " + SpoonPrefabPath);
			}
			SpoonAnimation = SpoonAnimations[0];
			SpoonOriginalAnimationClips = CloneAnimationClipAndReturnOriginalClip(SpoonAnimation);
			
			if (!AddSpoonAnimationEvent(SpoonAnimation))
			{
				return ErrorLog("AddSpoonAnimationEvent failed");
			}

            AddAnimationEventTransfer(SpoonAnimation);
		}
		
		if (ToyAnimation == null)
		{
			GameObject ToyObj = ClonedPrefabObjMap[ToyPrefabPath];
			Animation[] ToyAnimations = ToyObj.GetComponentsInChildren<Animation>(true);
			if (ToyAnimations.Length <= 0)
			{
				return ErrorLog("No animations in " + ToyPrefabPath);
			}
			ToyAnimation = ToyAnimations[0];
			ToyOriginalAnimationClips = CloneAnimationClipAndReturnOriginalClip(ToyAnimation);
			
			if (!AddToyAnimationEvent(ToyAnimation))
			{
				return ErrorLog("AddToyAnimationEvent failed");
			}

            AddAnimationEventTransfer(ToyAnimation);
		}
		
		return true;
	}
	
	/// <summary>
	/// Collects each state's clip, instantiates a copy under the same name so name lookups still
	/// work despite Unity's "(Clone)" suffix, swaps all originals out for the copies, and returns
	/// the originals.
	/// </summary>
	AnimationClip[] CloneAnimationClipAndReturnOriginalClip(Animation animation)
	{
		AnimationClip[] OriginalAnimationClips = new AnimationClip[animation.GetClipCount()];
		AnimationClip[] InstantiatedAnimationClips = new AnimationClip[animation.GetClipCount()];
		
		int i = 0;
		foreach (AnimationState state in animation)
		{
			AnimationClip instantiatedClip = Instantiate(state.clip) as AnimationClip;
			instantiatedClip.name = state.clip.name;
			InstantiatedAnimationClips[i] = instantiatedClip;
			OriginalAnimationClips[i] = state.clip;
			++i;
		}
		
		foreach (var clip in OriginalAnimationClips)
		{
			animation.RemoveClip(clip);
		}
		
		foreach (var instantiatedClip in InstantiatedAnimationClips)
		{
			animation.AddClip(instantiatedClip, instantiatedClip.name);
		}
		
		return OriginalAnimationClips;
	}

    /// <summary>
    /// "Hit" animation events are sent to components on the animated GameObject, so the transfer
    /// component is placed there, reused if present, and pointed at OnAnimationFinished.
    /// </summary>
    void AddAnimationEventTransfer(Animation animation)
    {
        GameObject animationObj = animation.gameObject;
        AnimationEventTransfer transfer = animationObj.GetComponent<AnimationEventTransfer>();
        if (transfer == null)
        {
            transfer = animationObj.AddComponent<AnimationEventTransfer>();
        }
        transfer.OnHitCallback = OnAnimationFinished;
    }

	const string ToyAnimationClipString = "Toy 0";
	string ToyClipName(ToyState state)
	{
		return ToyAnimationClipString + (byte)state;
	}
	
	/// <summary>
	/// Only Raise, GrabEggFalling and FlyBesideEgg get end events; WaitingSpoon, Shock and Happy
	/// finish without a callback.
	/// </summary>
	bool AddToyAnimationEvent(Animation animation)
	{
		if (!AddAnimationClipFinishedEvent(animation, ToyClipName(ToyState.Raise)))
		{
			return false;
		}
		if (!AddAnimationClipFinishedEvent(animation, ToyClipName(ToyState.GrabEggFalling)))
		{
			return false;
		}
		if (!AddAnimationClipFinishedEvent(animation, ToyClipName(ToyState.FlyBesideEgg)))
		{
			return false;
		}

		return true;
	}
	
	const string SpoonAnimationClipString = "Spoon";
	string SpoonClipName(SpoonState state)
	{
		return SpoonAnimationClipString + (byte)state;
	}
	
	/// <summary>
	/// Knock gets two events: the end event and one at SpoonKnockToEggTiming, told apart in
	/// Spoon2_Finished by event time. Waiting gets none.
	/// </summary>
	bool AddSpoonAnimationEvent(Animation animation)
	{
		if (!AddAnimationClipFinishedEvent(animation, SpoonClipName(SpoonState.Raise)))
		{
			return false;
		}
		if (!AddAnimationClipFinishedEvent(animation, SpoonClipName(SpoonState.Knock)))
		{
			return false;
		}
		
		AnimationClip clip = animation.GetClip(SpoonClipName(SpoonState.Knock));
		clip.AddEvent(new AnimationEvent(){functionName = "Hit", time = SpoonKnockToEggTiming});
		
		return true;
	}
	
	bool AddAnimationClipFinishedEvent(Animation animation, string clipName)
	{
		AnimationClip clip = animation.GetClip(clipName);
		if (clip == null)
		{
			return ErrorLog("Can't find animation clip : " + clipName);
		}
		
		clip.AddEvent(CreateAnimationFinishedEvent(clip));
		
		return true;
	}
	
	/// <summary>
	/// Placed 0.001 s before the clip's length, e.g. a 1.2 s clip gets its event at 1.199 s.
	/// </summary>
	AnimationEvent CreateAnimationFinishedEvent(AnimationClip clip)
	{
		return new AnimationEvent(){functionName = "Hit", time = clip.length - 0.001f};
	}
	#endregion

	#region RunningUtility
	/// <summary>
	/// Plays the four toy clips back to back; the end events of the first three drive the rest of
	/// the sequence.
	/// </summary>
	void PlayAnimation()
	{
		SetActiveSelf(ToyAnimation.gameObject, true);
        DNMTools.PlaySound(START_SOUND_NAME);
		ToyAnimation.Play(ToyClipName(ToyState.Raise));
		ToyAnimation.PlayQueued(ToyClipName(ToyState.GrabEggFalling));
		ToyAnimation.PlayQueued(ToyClipName(ToyState.FlyBesideEgg));
		ToyAnimation.PlayQueued(ToyClipName(ToyState.WaitingSpoon));
	}
	
	/// <summary>
	/// Clearing the state and hiding the collider and skip button stops further clicks from
	/// starting steps during the hide fades.
	/// </summary>
	void EndAnimation()
	{
		CurrentAnimationState = PlayAnimationState.None;
		SetActiveSelf(FullScreenColliderObj, false);
		SetActiveSelf(SkipButtonObj, false);

        Debug.Log("enter EndAnimation");

		HideFadeIn();
	}
	
	/// <summary>
	/// Logs, ends the effect, and returns false for use in bool methods.
	/// </summary>
	bool ErrorToEnd(string errorLog)
	{
		ErrorLog(errorLog);
		EndAnimation();
		return false;
	}

	/// <summary>
	/// Turns the clip name into a handler name by replacing spaces, e.g. "Toy 01" gives
	/// "Toy_01_Finished"; clips without a matching private method are ignored.
	/// </summary>
	void OnAnimationFinished(AnimationEvent animationEvent)
	{
		string methodName = string.Format(AnimationFinishedCallbackFormat, animationEvent.animationState.clip.name.Replace(' ', '_'));
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
		if (method == null)
		{
			return;
		}
		method.Invoke(this, new object[]{ animationEvent });
	}
	
	const string AnimationFinishedCallbackFormat = "{0}_Finished";
	/// <summary>
	/// After Raise: moves the toy to its raised position, shows the egg with the common texture,
	/// and replays Root3DObj's position tween from the start.
	/// </summary>
	void Toy_01_Finished(AnimationEvent animationEvent)
	{
		Debug.Log("Enter Toy_01_Finished = " + animationEvent.animationState.clip.name);
		ToyAnimation.transform.localPosition = ToyObjAfterRaisePostion;
		
		GameObject EggObj = ClonedPrefabObjMap[EggPrefabPath];
		SetActiveSelf(EggObj, true);
		
		SetEggTexture(EggType.Common);
		
		TweenPosition tween3DPosition = Root3DObj.GetComponent<TweenPosition>();
		if (tween3DPosition != null)
		{
			tween3DPosition.ResetToBeginning();
			tween3DPosition.PlayForward();
		}
	}
	
	/// <summary>
	/// After the toy drops the egg, moves it from the toy's node back under Root3DObj so it stays
	/// put.
	/// </summary>
	void Toy_02_Finished(AnimationEvent animationEvent)
	{
		Debug.Log("Enter Toy_02_Finished = " + animationEvent.animationState.clip.name);
		
		GameObject EggObj = ClonedPrefabObjMap[EggPrefabPath];
		EggObj.transform.parent = Root3DObj.transform;
	}
	
	/// <summary>
	/// After the toy flies beside the egg: shows the spoon and queues Raise then Waiting.
	/// </summary>
	void Toy_03_Finished(AnimationEvent animationEvent)
	{
		Debug.Log("Enter Toy_03_Finished = " + animationEvent.animationState.clip.name);
		
		GameObject SpoonObj = ClonedPrefabObjMap[SpoonPrefabPath];
		SetActiveSelf(SpoonObj, true);
		SpoonAnimation.Play(SpoonClipName(SpoonState.Raise));
		SpoonAnimation.PlayQueued(SpoonClipName(SpoonState.Waiting));
	}
	
	/// <summary>
	/// Spoon raised; clicks now trigger the knock.
	/// </summary>
	void Spoon0_Finished(AnimationEvent animationEvent)
	{
		Debug.Log("Enter Spoon0_Finished = " + animationEvent.animationState.clip.name);
		
		CurrentAnimationState = PlayAnimationState.WaitSpoonKnock;
	}
	
	const float SpoonKnockToEggTiming = 0.45f;
	/// <summary>
	/// Event time tells the two Knock events apart: at or before 0.45 s it is the hit, which spawns
	/// a self-destroying hit effect; later it is the end, which hides the spoon and starts the egg
	/// effect.
	/// </summary>
	void Spoon2_Finished(AnimationEvent animationEvent)
	{
        Debug.Log("Enter Spoon2_Finished = " + animationEvent.animationState.clip.name);
		if (animationEvent.time <= SpoonKnockToEggTiming)
		{
            Debug.Log("On Spoon knock");
			
			GameObject SpoonKnockToEggFXObj = AddClonedPrefabObj(SpoonKnockToEggFXPrefabPath, Root3DObj);
			if (SpoonKnockToEggFXObj != null)
			{
				AddFXEffectAutoDestroy(SpoonKnockToEggFXObj);
			}
		}
		else
		{
			Debug.Log("On Spoon knock finished");
			
			GameObject SpoonObj = ClonedPrefabObjMap[SpoonPrefabPath];
			SetActiveSelf(SpoonObj, false);
			
			PrepareEggFXEffect();
		}
	}

	/// <summary>
	/// Only a single result sets the egg from its intensity; several results, or none, use the
	/// common egg.
	/// </summary>
	EggType CurrentSpecificEggType 
	{
		get 
		{
			switch(CurrentGachaType)
			{
			case GachaType.Card:
				if (CurrentCardGachaResultList.Count == 1)
	            {
	                return GetEggTypeByIntensity(CurrentCardGachaResultList[0].Data.n_INTENSITY);
	            }
				return EggType.Common;
			case GachaType.Item:
                if (CurrentItemGachaResultList.Count == 1)
	            {
	                return GetEggTypeByIntensity(CurrentItemGachaResultList[0].Data.n_INTENSITY);
	            }
				return EggType.Common;
			default:
				return EggType.Common;
			}
		}
	}
    const string EggTypeFXEffectMethodFormat = "EggTypeFXEffect_{0}";
	/// <summary>
	/// Picks the handler from the egg type byte, e.g. Silver = 3 calls EggTypeFXEffect_3; a missing
	/// handler ends the effect.
	/// </summary>
	void PrepareEggFXEffect()
	{
		string methodName = string.Format(EggTypeFXEffectMethodFormat, (byte)CurrentSpecificEggType);
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
		if (method == null)
		{
			ErrorToEnd("not implement method = " + methodName);
			return;
		}
		method.Invoke(this, null);
	}
	
	/// <summary>
	/// Intensity 6 is golden, 5 silver, 4 blue, anything else common.
	/// </summary>
	EggType GetEggTypeByIntensity(int n_INTENSITY)
	{
		if (n_INTENSITY == 6)
		{
			return EggType.Golden;
		}
		else if (n_INTENSITY == 5)
		{
			return EggType.Silver;
		}
		else if (n_INTENSITY == 4)
		{
			return EggType.Blue;
		}
		return EggType.Common;
	}
	
	/// <summary>
	/// Common egg skips the show-up stage and blows up at once.
	/// </summary>
	void EggTypeFXEffect_1()
	{
        PlayBlowUpEggFX(CommonEggBlowUpFXPrefabPath, Root2DObj);
	}
	
	void EggTypeFXEffect_2()
	{
		PlayOverSilverEggShowUpFX();
	}
	
	void EggTypeFXEffect_3()
	{
		PlayOverSilverEggShowUpFX();
	}
	
	void EggTypeFXEffect_4()
	{
		PlayOverSilverEggShowUpFX();
	}

	/// <summary>
	/// Plays the show-up effect; its TweenNull moment starts the toy's shock and happy clips, the
	/// surprise effect and the egg's real texture, and when the effect is destroyed the blow-up
	/// follows. Without the effect it goes straight to the blow-up.
	/// </summary>
	void PlayOverSilverEggShowUpFX()
	{
		GameObject overSilverUpObj = AddClonedPrefabObj(OverSilverEggShowUpFXPrefabPath, Root2DObj);
		if (overSilverUpObj == null)
		{
			OnOverSilverEggShowUpFXFinished(null);
			return;
		}
		
		EventDelegate.Callback tweenNullCallback = ()=>
		{
			DNMTools.PlaySound(SHOCK_SOUND_NAME);
			ToyAnimation.Play(ToyClipName(ToyState.Shock));
			ToyAnimation.PlayQueued(ToyClipName(ToyState.Happy));
			
			GameObject surpriseObj = AddClonedPrefabObj(SurpriseFXPrefabPath, Root2DObj);
			if (surpriseObj != null)
			{
				AddFXEffectAutoDestroy(surpriseObj);
			}
			
			SetEggTexture(CurrentSpecificEggType);
		};
		
		FindTweenNullAndSetCallback(overSilverUpObj, tweenNullCallback);
		
		AddFXEffectAutoDestroy(overSilverUpObj, OnOverSilverEggShowUpFXFinished);
	}
	
    void AddFXEffectAutoDestroy(GameObject fxObj, Action<IOperation> onFinishedCallback = null)
    {
        DNMTools.AddFXEffectAutoDestroy(fxObj, onFinishedCallback);
    }

    void AddFXEffectOnDisableDestroy(GameObject fxObj)
    {
        DNMTools.AddFXEffectOnDisableDestroy(fxObj);
    }

	void OnOverSilverEggShowUpFXFinished(IOperation operation)
	{
        Debug.Log("enter OnOverSilverEggShowUpFXFinished");
        
		PlayBlowUpEggFX(OverSilverEggBlowUpFXPrefabPath, Root2DObj);
	}

    /// <summary>
    /// Copies the result list so the reveal can remove entries while CurrentGachaResultObjList
    /// stays whole for DestroyGachaResultResource. The egg is hidden at the effect's TweenNull
    /// moment, or at once if the effect or its TweenNull is missing; the first card is handled when
    /// the effect is destroyed.
    /// </summary>
    void PlayBlowUpEggFX(string blowUpFXPrefabPath, GameObject parent)
    {
        TempGachaResultObjList = new List<GachaResultObjData>(CurrentGachaResultObjList);

        GameObject blowUpFX = AddClonedPrefabObj(blowUpFXPrefabPath, parent);
        
        if (blowUpFX == null)
        {
            OnDisableEggTiming();
            return;
        }

        if (!FindTweenNullAndSetCallback(blowUpFX, OnDisableEggTiming))
        {
            OnDisableEggTiming();
        }

        AddFXEffectAutoDestroy(blowUpFX, OnGachaResultObjShowUpFinished);
    }

	/// <summary>
	/// Swaps the egg's material for the loaded one of the given type.
	/// </summary>
	void SetEggTexture(EggType eggType)
	{
		GameObject EggObj = ClonedPrefabObjMap[EggPrefabPath];
		EggObj.renderer.material = GetLoaderContent<Material>(EggTexturePath(eggType));
	}

    // 寶特瓶敲擊後閃光後要依序顯示的sp卡資訊
    List<GachaResultObjData> TempGachaResultObjList { get; set; }
    /// <summary>
    /// The card shown before the current one, hidden when the next card appears.
    /// </summary>
    GachaResultObjData LastGachaResultObjData { get; set; }
    /// <summary>
    /// Head of the reveal queue, or null when the queue is unset or empty.
    /// </summary>
    GachaResultObjData CurrentCachaResultObjData 
    {
        get 
        {
            if (TempGachaResultObjList == null)
            {
                return null;
            }
            if (TempGachaResultObjList.Count <= 0)
            {
                return null;
            }
            return TempGachaResultObjList[0];
        }
    }

	/// <summary>
	/// Hides the egg; a card run adds the stage effect and shows the first card, any other run ends
	/// here.
	/// </summary>
	void OnDisableEggTiming()
	{
		GameObject EggObj = ClonedPrefabObjMap[EggPrefabPath];
		SetActiveSelf(EggObj, false);

        switch(CurrentGachaType)
        {
            case GachaType.Card:

                GameObject gachaResultOnTheStageFXObj = AddClonedPrefabObj(GachaResultOnTheStageFXPrefabPath, Root3DObj);
                if (gachaResultOnTheStageFXObj != null)
                {
                    AddFXEffectOnDisableDestroy(gachaResultOnTheStageFXObj);
                }

                PlayGachaResultObjShowUp();
                break;
            default:
                EndAnimation();
                break;
        }
	}

    /// <summary>
    /// Shows the card at the head of the queue and hides the previous one.
    /// </summary>
    void PlayGachaResultObjShowUp()
    {
        if (CurrentCachaResultObjData.ResultObj != null)
        {
            SetActiveSelf(CurrentCachaResultObjData.ResultObj, true);
        }

        if (LastGachaResultObjData != null)
        {
            SetActiveSelf(LastGachaResultObjData.ResultObj, false);
        }
    }

    GameObject CurrentRankFXObj { get; set; }

    /// <summary>
    /// Replaces any rank effect still on screen with the one for the current card; does nothing
    /// when no card is current.
    /// </summary>
    void PlayRankFX()
    {
        if (CurrentCachaResultObjData == null)
        {
            return;
        }

        if (CurrentRankFXObj != null)
        {
            DestroyRankFX();
        }

        CurrentRankFXObj = AddClonedPrefabObj(CurrentCachaResultObjData.RankFXPath, Root2DObj);

        AddFXEffectOnDisableDestroy(CurrentRankFXObj);
    }

    void DestroyRankFX()
    {
        Destroy(CurrentRankFXObj);
        CurrentRankFXObj = null;
    }

	/// <summary>
	/// Starts the current card's special animation and voice, then shows its rank effect once its
	/// model has loaded, waiting in a coroutine if needed. The state change lets the next click
	/// advance.
	/// </summary>
	void OnGachaResultObjShowUpFinished(IOperation operation)
	{
        if (CurrentCachaResultObjData != null)
        {
            CurrentCachaResultObjData.Loader.CurrentAnimate = ConstDataUtil.GetActorSPAnimate(CurrentCachaResultObjData.card.CardID);
            DNMTools.PlayVoice(CurrentCachaResultObjData.card.Data.s_VOICE_1);
            
            if (!CurrentCachaResultObjData.Loader.IsDone)
            {
                StartCoroutine(StartWaitActorLoaded(CurrentCachaResultObjData.Loader));
            }
            else
            {
                PlayRankFX();
            }
        }
        else
        {
            PlayRankFX();
        }

        CurrentAnimationState = PlayAnimationState.WaitUserCheckGetGachaResult;
	}

    /// <summary>
    /// Polls once per frame with the loading screen up; a destroyed loader ends the wait as well.
    /// </summary>
    private IEnumerator StartWaitActorLoaded(Actor3DLoader loader)
    {
        Singleton<UIManager>.Instance.Open(UIName.Loading);
        
        while(loader != null && !loader.IsDone)
        {
            yield return new WaitForEndOfFrame();
        }
        Singleton<UIManager>.Instance.Close(UIName.Loading);

        PlayRankFX();
    }

    /// <summary>
    /// The white screen effect may have several TweenNulls; only the one tagged OnFullScreenTiming
    /// swaps cards, hiding the change behind the flash. A direct call, with no tweener running,
    /// swaps at once.
    /// </summary>
    void OnWhiteScreenFXTweenNullTiming()
    {
        TweenNull currentTweenNull = UITweener.current as TweenNull;
        if (currentTweenNull == null || currentTweenNull.tag.Equals("OnFullScreenTiming"))
        {
            PlayGachaResultObjShowUp();
        }
    }

    /// <summary>
    /// Removes the current card. With three cards [A, B, C], a click sets Last to A and leaves [B,
    /// C]; the flash shows B and hides A, then B's voice and rank effect play. Removing the last
    /// card ends the effect.
    /// </summary>
    void OnGachaResultOnTheStageFinished()
    {
        LastGachaResultObjData = TempGachaResultObjList[0];

        TempGachaResultObjList.RemoveAt(0);
        if (TempGachaResultObjList.Count == 0)
        {
            LastGachaResultObjData = null;
            EndAnimation();
        }
        else
        {
            DestroyRankFX();

			GameObject whiteScreenFXObj = AddClonedPrefabObj(WhiteScreenFXPrefabPath, Root3DObj);
			// Without the flash effect, swaps cards and starts the next one straight away.
			if (whiteScreenFXObj == null)
			{
				OnWhiteScreenFXTweenNullTiming();
				OnGachaResultObjShowUpFinished(null);
				return;
			}
            
            Vector3 pos = whiteScreenFXObj.transform.localPosition;
            pos.z = DEFAULT_LIGHT_DEPTH;
            whiteScreenFXObj.transform.localPosition = pos;
            FindTweenNullAndSetCallback(whiteScreenFXObj, OnWhiteScreenFXTweenNullTiming);
            AddFXEffectAutoDestroy(whiteScreenFXObj, OnGachaResultObjShowUpFinished);
        }
    }

	const string OnScreenClickMethodFormat = "OnScreenClick_{0}";
    /// <summary>
    /// Clicks are routed by state, e.g. WaitSpoonKnock calls OnScreenClick_WaitSpoonKnock; states
    /// without a handler ignore clicks.
    /// </summary>
    void OnScreenClick(GameObject clickObj)
    {
        Debug.Log("enter OnScreenClick");
        string methodName = string.Format(OnScreenClickMethodFormat, CurrentAnimationState.ToString());
        MethodInfo method = GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
        if (method == null)
        {
            return;
        }
        method.Invoke(this, null);
    }
    
    /// <summary>
    /// Moving to WaitSpoonKnockStateFinished, which has no handler, stops repeated clicks from
    /// restarting the knock.
    /// </summary>
    void OnScreenClick_WaitSpoonKnock()
    {
        Debug.Log("enter OnScreenClick_WaitSpoonKnock");
        SpoonAnimation.Play(SpoonClipName(SpoonState.Knock));
        
        CurrentAnimationState = PlayAnimationState.WaitSpoonKnockStateFinished;
    }

    /// <summary>
    /// Stops the current card's voice before moving on.
    /// </summary>
    void OnScreenClick_WaitUserCheckGetGachaResult()
    {
        Debug.Log("enter OnScreenClick_WaitUserCheckGetGachaResult");

        DNMTools.StopVoice();

        OnWaitUserCHeckGetGachaResultEnd();
    }

    void GachaDetailCloseHandler()
    {
        OnWaitUserCHeckGetGachaResultEnd();
    }

    /// <summary>
    /// The broken sound plays only when another card follows, e.g. Count 2 plays it and leaves one
    /// card after removal.
    /// </summary>
    void OnWaitUserCHeckGetGachaResultEnd()
    {
        CurrentAnimationState = PlayAnimationState.WaitUserCheckGetGachaResultFinished;

        if (TempGachaResultObjList.Count > 1) {
            DNMTools.PlaySound(BROKEN_SOUND);
        }

        OnGachaResultOnTheStageFinished();
    }
    
    /// <summary>
    /// Ends the effect at any point, going straight to the hide fades.
    /// </summary>
    void OnSkipButtonClick(GameObject clickObj)
    {
        Debug.Log("enter OnSkipButtonClick");
        EndAnimation();
    }

    /// <summary>
    /// Moves the touch icon manager onto the given layer and hides its icon and press effect
    /// objects.
    /// </summary>
    void ChangeTouchManagerLayer(int newLayer)
    {
        TouchIconManager manager = Singleton<TouchIconManager>.Instance;
        manager.gameObject.layer = newLayer;
        SetActiveSelf(manager.IconPrefab, false);
        SetActiveSelf(manager.pressEffectPrefab, false);
    }
    #endregion
}
