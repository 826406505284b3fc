/*
 * Drives a 3D character model through Unity's legacy Animation component. Initialize gathers the
 * model's renderers and materials and every part any upgrade entry can show. It also finds the
 * weapon attachment nodes, adds a shadow, and loads and plays RDY. Grade, or a fixed textureID,
 * picks which parts are visible and which main texture is loaded; this is applied in Start, and on
 * later Grade changes only once Start has run. Animations load on demand into animationDict, with
 * fallbacks. PlayAnimation crossfades and queues the default clip, and Update raises OnFinish when
 * the current clip stops. Initialize and OnDestroy call Unload, which releases weapon and texture
 * assets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Actor3DUpgradeInfo))]
public class Actor3DAvatar : MonoBehaviour
{
	/// <summary>
	/// Invoked from Update once per finished clip: currentAnimation is reset to NONE first, and
	/// NONE never gets a dictionary entry, so the next frame finds no name and does not fire again.
	/// </summary>
	public Action OnFinish;
	/// <summary>
	/// Played on enable and queued after one-shot clips; if it has no loaded entry, RDY is used
	/// instead.
	/// </summary>
	public ActorAnimation defaultAnimationType = ActorAnimation.NONE;

	private Actor3DUpgradeInfo actorUpgradeInfo;
	/// <summary>
	/// Maps a requested type to a clip name in cachedAnimation; after a fallback, a type maps to
	/// another type's clip name.
	/// </summary>
	private SortedDictionary<ActorAnimation, string> animationDict = new SortedDictionary<ActorAnimation, string>();
	private ITEM_DATA weaponData;
	private string modelName;
	/// <summary>
	/// One-based: UpdateGrade uses grade - 1 as the upgrade index unless textureID is zero or more.
	/// </summary>
	private int grade = 1;
	private int gender;
	private string mainTexturePath;
	private WeaponTypeEnum weaponType;
	/// <summary>
	/// Union of showParts across all upgrade entries, without duplicates, so UpdateGrade can hide
	/// them all before showing one entry's parts.
	/// </summary>
	private List<GameObject> toggableParts;
	private Animation cachedAnimation;
	private ActorAnimation currentAnimation;
	/// <summary>
	/// Material instances that ReplaceShader and ReplaceColor change, with mainMaterial first.
	/// </summary>
	private List<Material> materials;
	private List<Renderer> renderers;
	private Material mainMaterial;
	private bool canEquipWeapon;
	private GameObject frontWeaponNode;
	private GameObject leftWeaponNode;
	private GameObject rightWeaponNode;
	private GameObject shadow;
	private bool started;
	/// <summary>
	/// When zero or more, replaces grade - 1 as the index for visible parts and textures.
	/// </summary>
	private int textureID;
	/// <summary>
	/// One instance shared by every weapon renderer, so shader and colour changes reach them all at
	/// once.
	/// </summary>
	private Material weaponMaterial;

	public ITEM_DATA WeaponData
	{
		get { return weaponData; }
	}

	public int WeaponID
	{
		get { return weaponData != null ? weaponData.n_ID : 0; }
	}

	public string ModelName
	{
		get { return modelName; }
	}

	public string CurrentAnimationName
	{
		get
		{
			// On a miss, TryGetValue overwrites name with null, so an unloaded type such as NONE
			// yields null, not an empty string.
			string name = string.Empty;
			animationDict.TryGetValue(currentAnimation, out name);
			return name;
		}
	}

	public ActorAnimation CurrentAnimation
	{
		get { return currentAnimation; }
	}

	public int Grade
	{
		get { return grade; }
		// Before Start the value is only stored; Start applies it through UpdateGrade.
		set
		{
			if (grade == value)
				return;

			grade = value;

			if (started)
				UpdateGrade();
		}
	}

	public void ReplaceShader(Shader shader)
	{
		if (materials != null)
		{
			foreach (Material material in materials)
				material.shader = shader;
		}

		if (weaponMaterial != null)
			weaponMaterial.shader = shader;
	}

	public void ReplaceColor(Color color)
	{
		if (materials != null)
		{
			foreach (Material material in materials)
				material.color = color;
		}

		if (weaponMaterial != null)
			weaponMaterial.color = color;
	}

	public bool UseLightProbes
	{
		// Reads only the first renderer, while the setter writes all of them.
		get { return (renderers != null && renderers.Count > 0) ? renderers[0].useLightProbes : false; }
		set
		{
			if (renderers == null || renderers.Count <= 0)
				return;

			for (int i = renderers.Count, j = 0; j < i; j++)
				renderers[j].useLightProbes = value;
		}
	}

	public bool EnableShadow
	{
		get
		{
			return shadow != null && shadow.activeSelf;
		}
		set
		{
			// The shadow is created on first assignment, even when that assignment is false; it
			// copies this object's layer and is raised 0.01 on Y.
			if (shadow == null)
			{
				GameObject shadowPrefab = ResourcesManager.LoadActorComponent("SH");
				shadow = NGUITools.AddChild(gameObject, shadowPrefab);
				NGUITools.SetLayer(shadow, gameObject.layer);
				shadow.transform.Translate(new Vector3(0, 0.01f, 0));
			}

			NGUITools.SetActive(shadow.gameObject, value);
		}
	}

	protected virtual void Start()
	{
		started = true;
		UpdateGrade();
	}

	protected virtual void OnDestroy()
	{
		if (AssetManager.IsAvaiable)
			Unload();
	}

	public void Initialize(string modelName, WeaponTypeEnum weaponType, int gender, int textureID, float scale = 1.0f)
	{
		Unload();

		cachedAnimation = animation;
		actorUpgradeInfo = gameObject.GetComponent<Actor3DUpgradeInfo>();
		this.weaponType = weaponType;
		this.gender = gender;
		this.modelName = modelName;
		this.canEquipWeapon = modelName.StartsWith("PH") || modelName.StartsWith("MH") || modelName.StartsWith("MM");
		this.textureID = textureID;
		cachedAnimation.playAutomatically = true;

		Transform cachedTransform = transform;
		cachedTransform.localPosition = Vector3.zero;
		// Turns the model 180 degrees around Y and resets position and scale under its parent.
		cachedTransform.localEulerAngles = new Vector3(0.0f, 180.0f);
		cachedTransform.localScale = Vector3.one * scale;

		List<UpgradeInfo> upgradeInfos = actorUpgradeInfo.upgradeInfos;
		toggableParts = new List<GameObject>();

		if (upgradeInfos != null)
		{
			for (int i = 0; i < upgradeInfos.Count; i++)
			{
				for (int j = 0; j < upgradeInfos[i].showParts.Count; j++)
				{
					if (!toggableParts.Contains(upgradeInfos[i].showParts[j]))
						toggableParts.Add(upgradeInfos[i].showParts[j]);
				}
			}
		}

		materials = new List<Material>();
		renderers = new List<Renderer>();

		// Add materials.
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		string objName = modelName;
		// The main renderer is one whose name equals the model name ignoring case, or contains it
		// case-sensitively; without a match the first skinned renderer is used, so at least one
		// must exist.
		SkinnedMeshRenderer main = Array.Find(skinnedRenderers, delegate(SkinnedMeshRenderer x) { return string.Equals(x.name, objName, StringComparison.OrdinalIgnoreCase) || x.name.Contains(objName); });

		if (main == null)
			main = skinnedRenderers[0];

		// The shared asset is read before .material creates an instance, so other renderers using
		// the same asset can be pointed at that one instance. Example: three renderers on asset A
		// and one on B leave materials holding mainMaterial and B's instance.
		Material sharedMainMaterial = main.sharedMaterial;
		mainMaterial = main.material;
		main.useLightProbes = true;
		materials.Add(mainMaterial);

		for (int i = 0; i < skinnedRenderers.Length; i++)
		{
			SkinnedMeshRenderer renderer = skinnedRenderers[i];

			if (renderer == main)
				continue;

			if (renderer.sharedMaterial == sharedMainMaterial)
				renderer.material = mainMaterial;
			else
				materials.Add(renderer.material);
		}

		renderers.AddRange(skinnedRenderers);

		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);

		for (int i = 0; i < meshRenderers.Length; i++)
		{
			if (meshRenderers[i].sharedMaterial == sharedMainMaterial)
				meshRenderers[i].material = mainMaterial;
			else
				materials.Add(meshRenderers[i].material);
		}

		renderers.AddRange(meshRenderers);

		// Models whose name starts with "PH" drop every clip that came with the model, so only
		// clips loaded later remain.
		if (modelName.StartsWith("PH"))
		{
			// 移除所有動作
			UnloadAllAnimation();
		}

		frontWeaponNode = gameObject.FindInChild("WEAPON-F");
		leftWeaponNode = gameObject.FindInChild("WEAPON-L");
		rightWeaponNode = gameObject.FindInChild("WEAPON-R");

		// Set through the properties so every renderer is updated and the shadow is created.
		UseLightProbes = true;
		EnableShadow = true;

		// Default loading.
		LoadAnimation(ActorAnimation.RDY);

		// An inactive object gets its clip from OnEnable instead.
		if (gameObject.activeInHierarchy)
			PlayAnimation(ActorAnimation.RDY);
	}

	public void Unload()
	{
		UnequipWeapon();
		UnloadAllAnimation();

		// mainTexturePath is set only when UpdateGrade found a texture, so only that texture is
		// released here.
		if (!string.IsNullOrEmpty(mainTexturePath))
		{
			AssetManager.Instance.UnloadAsset(mainTexturePath, false);
			mainTexturePath = null;
			mainMaterial.mainTexture = null;
		}
	}

	public void UnequipWeapon()
	{
		// With no weapon recorded, the weapon nodes' children are left untouched.
		if (weaponData == null)
			return;

		if (leftWeaponNode != null)
			UIHelper.DestroyChild(leftWeaponNode);

		if (rightWeaponNode != null)
			UIHelper.DestroyChild(rightWeaponNode);

		if (frontWeaponNode != null)
			UIHelper.DestroyChild(frontWeaponNode);

		AssetManager.Instance.UnloadAsset(AssetHelper.GetWeaponTexture(weaponData), false);
		AssetManager.Instance.UnloadAsset(AssetHelper.GetWeaponPath(weaponData.s_WEP_MODEL), false);
		weaponMaterial = null;
		weaponData = null;
	}

	public bool EquipWeapon(int weaponID)
	{
		if (!canEquipWeapon)
			return false;

		// The id is converted before comparing, so equipping the current weapon again returns true
		// without reloading.
		weaponID = ConstDataUtil.FullToHalf(weaponID);

		if (weaponData != null && weaponData.n_ID == weaponID)
			return true;

		UnequipWeapon();
		// If the prefab is then missing, this still returns true and keeps weaponData, so WeaponID
		// reports the weapon though nothing is attached.
		weaponData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);

		if (weaponData == null)
			return false;

		GameObject weaponPrefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetWeaponPath(weaponData.s_WEP_MODEL), true, false);

		if (weaponPrefab != null)
		{
			Texture2D tex = AssetManager.Instance.GetAssetFromLocal<Texture2D>(AssetHelper.GetWeaponTexture(weaponData), false, true);

			// Tag 8 attaches one copy to the front node; any other tag uses the right node, plus
			// the left node for tag 2.
			if (weaponData.n_TAG == 8)
			{
				if (frontWeaponNode != null)
				{
					GameObject instance = NGUITools.AddChild(frontWeaponNode, weaponPrefab);
					instance.renderer.useLightProbes = UseLightProbes;
					NGUITools.SetLayer(instance, gameObject.layer);

					if (tex != null)
						UpdateWeapon(tex, UseLightProbes, instance);
				}
			}
			else
			{
				GameObject rightWeapon = null;
				GameObject leftWeapon = null;

				if (rightWeaponNode != null)
				{
					rightWeapon = NGUITools.AddChild(rightWeaponNode, weaponPrefab);
					NGUITools.SetLayer(rightWeapon, gameObject.layer);
				}

				// 雙手持武器 (TAG = 2)
				if (weaponData.n_TAG == 2 && leftWeaponNode != null)
				{
					leftWeapon = NGUITools.AddChild(leftWeaponNode, weaponPrefab);
					NGUITools.SetLayer(leftWeapon, gameObject.layer);
				}

				if (tex != null)
					UpdateWeapon(tex, UseLightProbes, rightWeapon, leftWeapon);
			}
		}

		return true;
	}

	/// <summary>
	/// Collects mesh renderers under all targets, makes the first one's material instance shared by
	/// all of them, and sets its texture. Returns early with no texture, no targets or no
	/// renderers, leaving weaponMaterial as it was.
	/// </summary>
	private void UpdateWeapon(Texture2D texture, bool useLightProbes, params GameObject[] targets)
	{
		if (texture == null || targets == null)
			return;

		List<MeshRenderer> renderers = new List<MeshRenderer>();

		foreach (GameObject target in targets)
		{
			if (target == null)
				continue;

			renderers.AddRange(target.GetComponentsInChildren<MeshRenderer>(true));
		}

		if (renderers.Count == 0)
			return;

		weaponMaterial = renderers[0].material;

		for (int i = renderers.Count, j = 0; j < i; j++)
		{
			renderers[j].material = weaponMaterial;
			renderers[j].useLightProbes = useLightProbes;
		}

		weaponMaterial.mainTexture = texture;
	}

	private void UpdateGrade()
	{
		// Example: grade 3 with textureID -1 gives index 2; textureID 0 gives 0; grade 0 with
		// textureID -1 gives -1, clamped to 0.
		int index = grade - 1;

		if (textureID >= 0)
			index = textureID;

		index = Math.Max(0, index);

		// 處理外階裝飾
		for (int i = 0; i < toggableParts.Count; i++)
		{
			if (toggableParts[i] != null)
				toggableParts[i].SetActive(false);
		}

		// An index past the list shows no parts, though all toggable parts have already been
		// hidden.
		if (actorUpgradeInfo.upgradeInfos != null && index < actorUpgradeInfo.upgradeInfos.Count && actorUpgradeInfo.upgradeInfos[index].showParts != null)
		{
			for (int i = 0; i < actorUpgradeInfo.upgradeInfos[index].showParts.Count; i++)
			{
				if (actorUpgradeInfo.upgradeInfos[index].showParts[i] != null)
					actorUpgradeInfo.upgradeInfos[index].showParts[i].SetActive(true);
			}
		}

		// 處理貼圖
		Texture2D texture = null;

		// Walks down from index to 0 and stops at the first texture found or at the path already
		// loaded. Example: index 2 with no texture 2 tries texture 1; if texture 1 is already
		// current, nothing is reloaded.
		for (int i = index; i >= 0; i--)
		{
			string path = AssetHelper.GetActorTexture(modelName, i);

			if (path == mainTexturePath)
				break;

			texture = AssetManager.Instance.GetAssetFromLocal<Texture2D>(path, false, true);

			if (texture != null)
			{
				mainTexturePath = path;

				if (mainMaterial.mainTexture != texture)
					mainMaterial.mainTexture = texture;

				break;
			}
		}
	}

	/// <summary>
	/// NONE returns true without adding an entry. A clip already on the component is recorded
	/// directly; otherwise it is loaded, and on failure ATK0, RUN0, SKL1 and SKL2 fall back to ATK,
	/// RUN and SKL0. Returns false, with a warning, when no clip is found.
	/// </summary>
	public bool LoadAnimation(ActorAnimation type)
	{
		if (type == ActorAnimation.NONE)
			return true;

		// 動作已載入
		if (animationDict.ContainsKey(type))
			return true;

		bool loaded = false;
		string name = ConstDataUtil.GetAnimationName(type, weaponType, modelName, gender);

		if (cachedAnimation.GetClip(name) == null)
		{
			AnimationClip clip = AssetManager.Instance.GetAssetFromLocal<AnimationClip>(AssetHelper.GetActorAnimationPath(name), true, false);

			if (clip != null)
			{
				cachedAnimation.AddClip(clip, name);
				animationDict.Add(type, name);
				loaded = true;
			}
			else // Fallback動作編號
			{
				ActorAnimation fallback = ActorAnimation.NONE;

				switch (type)
				{
				case ActorAnimation.ATK0:
					fallback = ActorAnimation.ATK;
					break;
				case ActorAnimation.RUN0:
					fallback = ActorAnimation.RUN;
					break;
				case ActorAnimation.SKL1:
				case ActorAnimation.SKL2:
					fallback = ActorAnimation.SKL0;
					break;
				}

				if (fallback != ActorAnimation.NONE)
				{
					name = ConstDataUtil.GetAnimationName(fallback, weaponType, modelName, gender);
					// A fallback clip already on the component is reused without loading it again.
					clip = cachedAnimation.GetClip(name);

					if (clip == null)
					{
						Debug.LogWarning(string.Format("找不到指定動作, 置換成基礎值, {0} => {1}", type, fallback));
						clip = AssetManager.Instance.GetAssetFromLocal<AnimationClip>(AssetHelper.GetActorAnimationPath(name), true, false);

						if (clip != null)
						{
							cachedAnimation.AddClip(clip, name);
							animationDict.Add(type, name);
							loaded = true;
						}
					}
					else
					{
						animationDict.Add(type, name);
						loaded = true;
					}
				}
			}
		}
		else
		{
			animationDict.Add(type, name);
			loaded = true;
		}

		if (!loaded)
			Debug.LogWarning(string.Format("找不到指定動作, type={0}, name={1}", type, name));

		return loaded;
	}

	private void Update()
	{
		// Polled every frame: once the current clip is no longer playing, the finish is reported.
		if (string.IsNullOrEmpty(CurrentAnimationName) == false
			&& cachedAnimation.IsPlaying(CurrentAnimationName) == false)
		{
			currentAnimation = ActorAnimation.NONE;

			if (OnFinish != null)
				OnFinish();
		}
	}

	private void OnEnable()
	{
		if (cachedAnimation == null)
			return;

		// Returns before Initialize has run. A default of NONE fails in PlayAnimation because NONE
		// never gets an entry, so RDY plays instead.
		if (PlayAnimation(defaultAnimationType) == false)
			PlayAnimation(ActorAnimation.RDY);
	}

	private void OnDisable()
	{
		// Stops playback and clears the default clip; OnEnable chooses what plays next.
		cachedAnimation.Stop();
		cachedAnimation.clip = null;
	}

	// 預載
	public void PreloadAllAnimation()
	{
		// Casts 0 through 19 to ActorAnimation and loads each one; a failed load only logs a
		// warning.
		for (int i = 0, j = 20; i < j; i++)
			LoadAnimation((ActorAnimation)i);
	}

	private void UnloadAllAnimation()
	{
		if (cachedAnimation == null)
			return;

		List<string> list = new List<string>();

		// Names are gathered before any removal so the component isn't changed while it is being
		// enumerated.
		foreach (AnimationState state in cachedAnimation)
			list.Add(state.name);

		cachedAnimation.clip = null;

		for (int i = 0; i < list.Count; i++)
			cachedAnimation.RemoveClip(list[i]);

		animationDict.Clear();
	}

	public bool PlayAnimation(ActorAnimation type)
	{
		// Loads on demand; the second ContainsKey check covers NONE, for which LoadAnimation
		// returns true without adding an entry.
		if (animationDict.ContainsKey(type) == false && (LoadAnimation(type) == false || animationDict.ContainsKey(type) == false))
			return false;

		if (cachedAnimation.IsPlaying(animationDict[type]) && type == ActorAnimation.NONE)
			return false;

		currentAnimation = type;
		string name = animationDict[type];

		if (cachedAnimation[name] != null)
		{
			// Example: a Once-mode ATK crossfades in over 0.1 seconds, becomes the component's
			// default clip, and has the default clip (else RDY) queued after it; Loop clips get
			// nothing queued.
			cachedAnimation.CrossFade(name, 0.1f);
			cachedAnimation.clip = cachedAnimation.GetClip(CurrentAnimationName);

			ActorAnimation defaultAnimation = defaultAnimationType;

			if (animationDict.ContainsKey(defaultAnimation) == false)
				defaultAnimation = ActorAnimation.RDY;

			if (animationDict.ContainsKey(defaultAnimation) && cachedAnimation[animationDict[defaultAnimation]] != null)
			{
				WrapMode defaultMode = cachedAnimation[name].wrapMode;

				if (defaultMode == WrapMode.Default || defaultMode == WrapMode.Once)
					cachedAnimation.CrossFadeQueued(animationDict[defaultAnimation]);
			}
		}

		return true;
	}
}
