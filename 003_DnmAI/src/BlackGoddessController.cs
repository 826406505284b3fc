/*
 * Runs a timed swipe minigame against one actor. StartBlackGoddess validates the actor, nearly
 * freezes game time, precomputes damage from its max HP and plays a cut-in effect. After the
 * cut-in, it shows the UI, a background effect and a black copy of the actor, then starts a
 * real-time countdown. Each swipe that crosses the copy's bounds damages the real actor, with
 * every fifth hit dealing combo damage, and shakes and animates the copy. When time runs out or
 * the actor dies, PlayEndEffect either plays a death fade first or goes straight to
 * EndBlackGoddess, which removes everything and restores time scale and camera.
 */
using UnityEngine;
using DnmAI;
using System;
using Galnevia.Common;

public class BlackGoddessController : Singleton<BlackGoddessController>
{
	//Black Goddess's parameters
	const int WEAKNESS_CDTIME_ID = 126;
	const int WEAKNESS_PROBABILITY_ID = 127;
	const int WEAKNESS_DURATION_ID = 128;
	const int DAMAGE_FACTOR_ID = 129;
	const int COMBO_DAMAGE_FACTOR_ID = 130;
	const int WEAKNESS_DAMAGE_FACTOR_ID = 131;
	const int TIME_LIMIT_ID = 10;
	
	/// <summary>
	/// Gates OnSwipe; it is set true once the copy is built and false when the end sequence starts.
	/// </summary>
	protected bool bSwipeON = true;

	public const string CUT_IN_FX_PRRFAB_NAME = "U_MAIN_031_FX_01";
	public const string BACKGROUND_FX_PRRFAB_NAME = "U_MAIN_031_FX_02";
	public const string DEAD_EFFECT_NAME = "U_MAIN_031_FX_03";
	/// <summary>
	/// Multiplies the copy's scale and its capsule-based bounds; the Z value below is the copy's
	/// fixed depth under the UI object.
	/// </summary>
	public const float FakeWeakenedActorObjScale = 70;
	public const float FakeWeakenedActorObjZValue = 150;
	/// <summary>
	/// Fraction of the swipe length used as the copy's shake distance.
	/// </summary>
	public const float ShakeOffsetRate = 0.4f;

	public AnimationCurve ShakeAnimationCurve;

	protected Actor3DAnimationController FakeWeakenedActorAnimation;
	protected AnimationState FakeWeakenedActorHurtAnimation;
	protected GameObject BackgroundFXObj;

	protected float damageFactor;
	protected float comboDamageFactor;
	protected float weaknessDamageFactor;
	protected int weaknessCDTime;
	protected int weaknessProbability;
	protected int weaknessDuration;
	protected int timeLimit;
	protected int teachSec ;

	/// <summary>
	/// Whole seconds remaining, shown in the UI and lowered once per accepted Countdown tick.
	/// </summary>
	protected int timeLeft;
	protected int damagePerHit;
	protected int damagePer5Combo;
	protected int damageOnWeakness;

	/// <summary>
	/// Number of hits landed in the current session; each multiple of 5 uses combo damage.
	/// </summary>
	protected int currentCombo;

	protected Actor3DBehaviour weakenedActor;
	protected GameObject FakeWeakenedActorObj;

	/// <summary>
	/// Rest position of the copy; every shake tween starts from here.
	/// </summary>
	protected Vector3 targetPos;
	protected bool bTeach;
	protected bool bBlacking;

	/// <summary>
	/// Box around the copy in the UI parent's local space, used to accept or reject swipes.
	/// </summary>
	Bounds actorBounds;
	/// <summary>
	/// Real-clock marks used by Countdown so that ticks do not depend on the slowed game time.
	/// </summary>
	protected DateTime m_DateLast;
	protected DateTime m_DateNow;
	protected TimeSpan m_TimeSpan;

	protected TweenScale m_TwScaleRing01;
	protected TweenScale m_TwScaleRing02;

	//for torturial to use
	public bool IsTeach {   
		get { return bTeach; } 
		set { bTeach = value; }
	}
	
	public bool CanSwipe {   
		get { return bSwipeON; } 
		set { bSwipeON = value; }
	}

	public bool IsBlacking {   
		get { return bBlacking; } 
		set { bBlacking = value; }
	}

	public string DeadSoundName
	{
		get { return DEAD_EFFECT_NAME; }
	}

	// Use this for initialization
	void Awake ()
	{
		// If no config has been read, every factor and time stays 0, so each damage value falls
		// back to 1 and the countdown ends on its first tick.
		BlackGoddessUIController.Instance.swipeCounter.onSwipe += OnSwipe;

		if (ConstDataReader.Instance.HaveReadData)
		{
			// Config integers are per-mille factors: a value of 50 with MaxHP 2000 gives 0.05 *
			// 2000 = 100 damage per hit.
			damageFactor = ConstDataUtil.GetIVariable(DAMAGE_FACTOR_ID) * 0.001f;
			comboDamageFactor = ConstDataUtil.GetIVariable(COMBO_DAMAGE_FACTOR_ID) * 0.001f;
			weaknessDamageFactor = ConstDataUtil.GetIVariable(WEAKNESS_DAMAGE_FACTOR_ID) * 0.001f;
			weaknessCDTime = ConstDataUtil.GetIVariable(WEAKNESS_CDTIME_ID);
			weaknessProbability = ConstDataUtil.GetIVariable(WEAKNESS_PROBABILITY_ID);
			weaknessDuration = ConstDataUtil.GetIVariable(WEAKNESS_DURATION_ID);
			timeLimit = ConstDataUtil.GetIVariable(TIME_LIMIT_ID);

			teachSec = ConstDataUtil.GetIVariable(187);
		}
    }

	public void StartBlackGoddess(Actor3DBehaviour actor)
	{
		if(actor == null)//Validate Actor3DBehaviour Data （"actor" is null）
		{
			return;
		}
		if(actor.GetMyCreature == null)//Validate Actor3DBehaviour Data （ if its MyCreature is null ）
		{
			return;
		}
		if(actor.GetMyCreature.IsDead())//Validate Actor3DBehaviour Data （ if its MyCreature is dead ）
		{
			return;
		}
		if(!actor.GetMyCreature.JoinGame)//Validate Actor3DBehaviour Data （ if its MyCreature is not in game battle field ）
		{
			return;
		}
		if(actor.GetMyCreature.HP<=0)//Validate Actor3DBehaviour Data （ if its MyCreature'hp <= 0 ）
		{
			return;
		}

		// A near-zero scale practically pauses the battle; the tweens, hurt clip and countdown
		// below are adjusted to run in real time.
		Time.timeScale = 0.0002f;

		weakenedActor = actor;

		currentCombo = 0;
		timeLeft = timeLimit;
		
		//to avoid maxHP data is negative
		damagePerHit = (int)(weakenedActor.CachedAIStateMachine.MyCreature.MaxHP * damageFactor);
		damagePer5Combo = (int)(weakenedActor.CachedAIStateMachine.MyCreature.MaxHP * comboDamageFactor);
		damageOnWeakness = (int)(weakenedActor.CachedAIStateMachine.MyCreature.MaxHP * weaknessDamageFactor);

		// Each damage value is at least 1, so every hit lowers HP even when a factor is 0 or MaxHP
		// is small.
		if(damagePerHit <= 0)
			damagePerHit = 1;
		if(damagePer5Combo <= 0)
			damagePer5Combo = 1;
		if(damageOnWeakness <= 0)
			damageOnWeakness = 1;
		
		//CutIn effect
		GameObject cutInFX = DNMTools.ClonePrefabToParent(ObjectPoolManager.Instance.GetPrefab<GameObject>(CUT_IN_FX_PRRFAB_NAME), BlackGoddessUIController.Instance.gameObject);
		// Without a cut-in effect the session starts at once, before IsBlacking is set below.
		if(cutInFX == null)
		{
			OnCutInFinished(null);
		}
		else
		{
			DNMTools.AddFXEffectAutoDestroy(cutInFX, OnCutInFinished);
		}

		IsBlacking = true;

	}

	void OnCutInFinished(IOperation operation)
	{
		StartBlackGoddess();
	}

	void StartBlackGoddess()
	{
		BlackGoddessUIController.Instance.Show(true);
		BlackGoddessUIController.Instance.TimeLeft = timeLeft;
		BlackGoddessUIController.Instance.LifebarValue = weakenedActor.m_LifeBar.GetValue();
		
		//Show background fx
		BackgroundFXObj = DNMTools.ClonePrefabToParent(ObjectPoolManager.Instance.GetPrefab<GameObject>(BACKGROUND_FX_PRRFAB_NAME), BlackGoddessUIController.Instance.gameObject);
		if(BackgroundFXObj == null)
			Debug.Log("Error------------------------>StartBlackGoddess() BackgroundFXObj == null");

		GameObject go1 = BackgroundFXObj != null ? BackgroundFXObj.FindInChild("ring01_11") : null;
		GameObject go2 = BackgroundFXObj != null ? BackgroundFXObj.FindInChild("ring02_00") : null;
		if(go1 != null)
		{
			m_TwScaleRing01 = go1.GetComponent<TweenScale>();
			if(m_TwScaleRing01 != null)
			{
				// Only the first ring's tween reports that it has finished; OnTwScaleFinish then
				// disables both ring tweens.
				EventDelegate.Add(m_TwScaleRing01.onFinished, OnTwScaleFinish);
			}
		}
		if(go2 != null)
		{
			m_TwScaleRing02 = go2.GetComponent<TweenScale>();
		}

		if(BackgroundFXObj != null)
		{
			BackgroundFXObj.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
			BackgroundFXObj.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver);
		}

		//add actor obj
		CreateActorObj();

		//start countdown
			Debug.Log("StartCountdown() Start");
			StartCountdown();
			Debug.Log("StartCountdown() End");
		Debug.Log("StartBlackGoddess() End");
    }

	/// <summary>
	/// Disables whichever camera is active, checking the 3D camera first; EndBlackGoddess
	/// re-enables it in the same order.
	/// </summary>
	void BackgroundFXEndHandler(IOperation op)
	{
		if (Singleton<DnmAIModule>.Instance.m_3DCamera.gameObject.activeSelf)
		{
			Singleton<DnmAIModule>.Instance.m_3DCamera.enabled = false;
		}
		else if (Singleton<DnmAIModule>.Instance.m_PadCamera.gameObject.activeSelf)
		{
			Singleton<DnmAIModule>.Instance.m_PadCamera.enabled = false;
		}
    }

	void OnTwScaleFinish()
	{
		Debug.Log(">>>>>>>>>>>>>>>>>>>>OnTwScaleFinish<<<<<<<<<<<<<<<<<<<<<<");
		if(m_TwScaleRing01 != null)
		{
			m_TwScaleRing01.enabled = false;
			Debug.Log(">>>>>>>>>>>>>>>>>>>>m_TwScaleRing01.enabled = false<<<<<<<<<<<<<<<<<<<<<<");
		}
		if(m_TwScaleRing02 != null)
		{
			m_TwScaleRing02.enabled = false;
			Debug.Log(">>>>>>>>>>>>>>>>>>>>m_TwScaleRing02.enabled = false<<<<<<<<<<<<<<<<<<<<<<");
		}
	}

	void CreateActorObj()
	{
		if(weakenedActor == null)
		{
			Debug.Log("Error------------------------>CreateActorObj() weakenedActor == null");
			return;
		}
		
		// The copy uses the real actor's pooled model, or a fixed fallback model; if both are
		// missing the method returns without creating a copy.
		GameObject prefabObj = ObjectPoolManager.Instance.GetPrefab<GameObject>(weakenedActor.ActorModelName);
		if(prefabObj == null)
		{
			Debug.Log("Error------------------------>CreateActorObj() prefabObj == null");
			prefabObj = ResourcesManager.LoadModelPrefab("MM028");
            if(prefabObj == null)
            {
                Debug.Log("MM028 == null");
                return;
            }
		}

		//生成actorに対する黒女神オブジェ
		FakeWeakenedActorObj = DNMTools.ClonePrefabToParent(prefabObj,BlackGoddessUIController.Instance.gameObject);
		Actor3DAvatar avatar = FakeWeakenedActorObj.AddComponent<Actor3DAvatar>();

		WeaponTypeEnum weaponType = WeaponTypeEnum.None;
		// ActorGrade is 1-based while Initialize takes a 0-based level, which is clamped at 0.
		int gradeLevel = weakenedActor.ActorGrade - 1;
		int weaponID = weakenedActor.ActorWeaponID;
		weaponID = ConstDataUtil.FullToHalf(weaponID);
		// Weapon type comes from the item table row's tag, looked up after FullToHalf converts the
		// id; it stays None when no row is found.
		ITEM_DATA weaponData = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);
		if(weaponData != null)
		{
			weaponType = (WeaponTypeEnum)weaponData.n_TAG;
		}


		avatar.Initialize(weakenedActor.ActorModelName, weaponType, weakenedActor.ActorGender,
				Mathf.Max(gradeLevel,0), 1.0f);
		avatar.Grade = weakenedActor.ActorGrade;
		avatar.EquipWeapon(weakenedActor.ActorWeaponID);

		//replace shader
		Shader simpleRGBColorShader = Shader.Find("Custom/Simple RGBColor");
		// If the flat-color shader exists, the copy becomes a black silhouette without light
		// probes; otherwise it keeps its normal look.
		if(simpleRGBColorShader != null)
		{
			avatar.UseLightProbes = false;
			avatar.ReplaceShader(simpleRGBColorShader);
			avatar.ReplaceColor(Color.black);
		}

		FakeWeakenedActorObj.AddComponent<Actor3DAnimationController>();


		// Iterating a Transform visits only its direct children, so deeper objects keep their own
		// layer.
		foreach (Transform t in FakeWeakenedActorObj.transform)
		{
			t.gameObject.layer = BlackGoddessUIController.Instance.gameObject.layer;
		}
		
		FakeWeakenedActorObj.transform.localScale = FakeWeakenedActorObj.transform.localScale * FakeWeakenedActorObjScale;

		// Lowers the copy by its scaled center height: a center y of 1.2 and a local scale y of 70
		// give y = -84.
		targetPos = new Vector3(FakeWeakenedActorObj.transform.localPosition.x,-weakenedActor.CharacterCenterPos.y*FakeWeakenedActorObj.transform.localScale.y,FakeWeakenedActorObjZValue);
		FakeWeakenedActorObj.transform.localPosition = targetPos;

		//Make actor turn to camera
		Vector3 angle = FakeWeakenedActorObj.transform.localEulerAngles;
		angle.y = 160;
		FakeWeakenedActorObj.transform.localEulerAngles = angle;

		Vector3 localCenter;
		Vector3 size;
		localCenter = Vector3.zero;
		localCenter.x = FakeWeakenedActorObj.transform.localPosition.x;
		localCenter.y = FakeWeakenedActorObj.transform.localPosition.y;
		// The default box is 300 units on each side; a capsule collider replaces width and height
		// with its scaled size, for example radius 0.5 and height 2 give 70 by 140, and the center
		// moves up by half the height, 70.
		size = Vector3.one * 300f;

		CapsuleCollider capsule = FakeWeakenedActorObj.collider as CapsuleCollider;
		if(capsule != null)
		{
			size.x = capsule.radius * 2f * FakeWeakenedActorObjScale;
			size.y = capsule.height * FakeWeakenedActorObjScale;
			localCenter.y += size.y * 0.5f;
		}
		actorBounds = new Bounds(localCenter, size);

		//Set fake actor no collider 
		if(FakeWeakenedActorObj.collider == null)
		{
			Debug.Log("Error------------------------>CreateActorObj() FakeWeakenedActorObj.collider == null");
		}
		else
		{
			FakeWeakenedActorObj.collider.enabled = false;
		}
		
		//Set fake actor animation
		FakeWeakenedActorAnimation = FakeWeakenedActorObj.GetComponent<Actor3DAnimationController>();
		if(FakeWeakenedActorAnimation != null)
		{
			if(FakeWeakenedActorAnimation.animation == null)
			{
				Debug.Log("Error------------------------>CreateActorObj() FakeWeakenedActorAnimation.animation == null");
				return;
			}

			//判断是否是ph怪物
			bool isPH = string.IsNullOrEmpty(weakenedActor.ActorModelName);
			// Models whose name starts with "PH" have the BAN clip loaded before the search below.
			if(!isPH && weakenedActor.ActorModelName.StartsWith("PH"))
			{
				avatar.LoadAnimation(ActorAnimation.BAN);
			}

			//Find hurt pose name
			foreach (AnimationState state in FakeWeakenedActorAnimation.animation)
			{
				if(state.name.Contains(ActorAnimation.BAN.ToString()))
				{
					// Speed 1/timeScale makes the hurt clip play at normal real-time speed; at a
					// scale of 0.0002 that speed is 5000.
					state.speed = 1 / Time.timeScale;

					// Enabling, sampling and disabling the state poses the copy at that clip's
					// current frame without playing it.
					state.enabled = true;
					FakeWeakenedActorAnimation.animation.Sample();
					state.enabled = false;

					FakeWeakenedActorHurtAnimation = state;
					break;
				}
			}
			
			// Stopped and not auto-playing, so the hurt clip plays only when a swipe lands.
			FakeWeakenedActorAnimation.animation.playAutomatically = false;
			FakeWeakenedActorAnimation.animation.Stop();
		}

		CanSwipe = true;
	Debug.Log("CreateActorObj() End");
	}
	
	void StartCountdown()
	{
		Debug.Log(string.Format("StartCountdown()------FastTimeScale = {0}", Singleton<BattleUIController>.Instance.FastTimeScale));
		Debug.Log(string.Format("StartCountdown()------Time.timeScale = {0}", Time.timeScale));
			// InvokeRepeating counts scaled time, so an interval equal to Time.timeScale fires
			// about once per real second; Countdown filters out early calls with the real clock.
			InvokeRepeating("Countdown", Time.timeScale, Time.timeScale);
		m_DateLast = DateTime.Now;
	}
	
	void Countdown()
	{
		m_DateNow = DateTime.Now;
		m_TimeSpan = m_DateNow - m_DateLast;

		// Ticks that come less than 0.9 real seconds after the last accepted one are ignored, and
		// only accepted ticks move the reference time.
		if ( m_TimeSpan.TotalSeconds < 0.9f) 
		{
            return;
        } 
        else 
        {
        	m_DateLast = m_DateNow;
        }
				
		Debug.Log(string.Format("Countdown()-----------timeLeft = {0}", timeLeft));


		// The session ends on accepted tick timeLimit + 1: with a limit of 3 the UI shows 2, 1 and
		// 0, and the fourth tick reaches -1.
		timeLeft--;
		
		if(timeLeft < 0)
		{
			Debug.Log(string.Format("Countdown()-----------timeLeft = {0}-----Call PlayEndEffect()", timeLeft));
			PlayEndEffect();
			return;
		}
		
		if (IsTeach) 
		{
			// During teaching the time is reset on every tick, so it never runs out while teachSec
			// is at least 1.
			timeLeft = teachSec;
		}
		
		BlackGoddessUIController.Instance.TimeLeft = timeLeft;
	}
	
	void PlayEndEffect()
	{
		// Stopping the invoke also makes OnSwipe reject swipes through its IsInvoking check.
		CancelInvoke();
		CanSwipe = false;
		
		if(weakenedActor == null)
			return;

		if(weakenedActor.CheckIsDead())
		{
			GameObject deadPrefab = Singleton<AssetManager>.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX(DEAD_EFFECT_NAME), true, false);
			if(deadPrefab != null)
			{
				// Fades the copy from black to white and then hides it, alongside the death
				// effect; DeadEffectEndHandler ends the session once both have finished.
				TweenActorColor tweenColor = TweenActorColor.Begin(FakeWeakenedActorObj, 0.8f, Color.white);
				tweenColor.from = Color.black;
				
				FXOperation fxOperation = new FXOperation(BlackGoddessUIController.Instance.gameObject, deadPrefab, 1.0f);
				
				ParallelOperation combinOperation = new ParallelOperation(new IOperation[] { 
					new SequenceOperation(new IOperation[] { 
						new TweenOperation(tweenColor), 
						new CallbackOperation(HideFakeObj) 
					}),
					fxOperation });
				
				DNMTools.PlaySound(DeadSoundName);
				combinOperation.Execute(DeadEffectEndHandler);
				
				Vector3 pos = FakeWeakenedActorObj.transform.localPosition;
				pos.x += 10;
				pos.y += 10;
				// A looping 0.1-second jitter of 10 units on x and y that runs in real time, since
				// game time is nearly frozen.
				TweenPosition tweenPos = TweenPosition.Begin(FakeWeakenedActorObj, 0.1f, pos);
				tweenPos.style = UITweener.Style.Loop;
				tweenPos.ignoreTimeScale = true;
				if(ShakeAnimationCurve != null)
                {
					tweenPos.animationCurve = ShakeAnimationCurve;
                }
				tweenPos.enabled = true;
			}
			else
			{
				Debug.Log("PlayEndEffect()---deadPrefab = null");
				EndBlackGoddess();
			}
		}
		else
		{
			Debug.Log("PlayEndEffect()---weakenedActor.CheckIsDead() == false");
			EndBlackGoddess();
		}
	}

	void HideFakeObj()
	{
		FakeWeakenedActorObj.SetActive(false);
	}
	
    /// <summary>
    /// Every exit path of the session ends here; it also clears IsBlacking, which StartBlackGoddess
    /// set.
    /// </summary>
    void EndBlackGoddess()
    {
	BlackGoddessUIController.Instance.Show(false);

	Destroy(BackgroundFXObj);
	Destroy(FakeWeakenedActorObj);
	
	ResetParameters();
	
	if (Singleton<DnmAIModule>.Instance.m_3DCamera.gameObject.activeSelf)
	{
		Singleton<DnmAIModule>.Instance.m_3DCamera.enabled = true;
	}
	else if (Singleton<DnmAIModule>.Instance.m_PadCamera.gameObject.activeSelf)
	{
		Singleton<DnmAIModule>.Instance.m_PadCamera.enabled = true;
	}

	IsBlacking = false;
	Debug.Log("EndBlackGoddess() End");
    }
	

	//===========================
	void DeadEffectEndHandler(IOperation op)
	{
		Debug.Log("DeadEffectEndHandler()");
		EndBlackGoddess();
	}

	void ResetParameters()
	{
		weakenedActor = null;
		FakeWeakenedActorObj = null;

		// Time returns to the battle's fast time scale, not to 1.
		Time.timeScale = Singleton<BattleUIController>.Instance.FastTimeScale;
	}

	//Swipe callback
	void OnSwipe(int count, float angle, Vector3 pos, Vector3 start, Vector3 end)
	{
		if(!CanSwipe)
			return;
		
		// Countdown runs only between StartCountdown and PlayEndEffect, so swipes outside that
		// window are dropped.
		if (!IsInvoking("Countdown")) //invoke Countdown() => IsInvoking()“Countdown” == true
			return;

		// A swipe counts if either end lies inside the copy's bounds, or otherwise if its midpoint
		// does; in the midpoint case the midpoint becomes the hit point.
		if(!actorBounds.Contains(start) && !actorBounds.Contains(end))
		{
			float xOffset = end.x - start.x;
			float yOffset = end.y - start.y;
			Vector3 middlePoint = new Vector3(start.x + xOffset * 0.5f, start.y + yOffset * 0.5f);
			
			if(!actorBounds.Contains(middlePoint))
				return;
			else
				end = middlePoint;
		}
		
		DNMTools.PlaySound("SE_BRUSHES_001");
		currentCombo ++;


		// Every fifth hit, such as the 5th and 10th, deals combo damage instead of the per-hit
		// damage.
		if(currentCombo % 5 == 0)
		{
			BlackGoddessUIController.Instance.ShowHPText(-damagePer5Combo ,true ,end);
			weakenedActor.ModifyHealth(-damagePer5Combo, false, false);
		}
		else
		{
			BlackGoddessUIController.Instance.ShowHPText(-damagePerHit, false, end);
			weakenedActor.ModifyHealth(-damagePerHit, false, false);
		}

		BlackGoddessUIController.Instance.LifebarValue = weakenedActor.m_LifeBar.GetValue();
		
		// Scaling the duration by Time.timeScale, with ignoreTimeScale false, makes the shake last
		// about 0.2 real seconds.
		TweenPosition shakeTween = UITweener.Begin<TweenPosition>(FakeWeakenedActorObj, 0.2f * Time.timeScale);
		
		float offset = Vector3.Distance(end,start) * ShakeOffsetRate;
		double radian = Math.PI/180 * angle;
		float cosineValue = (float)Math.Abs(Math.Cos(radian));
		float sineValue = (float)Math.Abs(Math.Sin(radian));
		// The offset follows the swipe angle in degrees: for 120 degrees and a 100-unit swipe the
		// offset is 40, giving x = -40 * 0.5 = -20 and y = 40 * 0.87 ≈ 34.6.
		float xOffest = offset * cosineValue * ((Math.Abs(angle) < 90) ? 1.0f : -1.0f);
		float yOffest = offset * sineValue * ((angle < 0) ? -1.0f : 1.0f);
		shakeTween.from = targetPos;
		shakeTween.to = targetPos + new Vector3(xOffest, yOffest,0);
		shakeTween.ignoreTimeScale = false;
		if(ShakeAnimationCurve != null)
			shakeTween.animationCurve = ShakeAnimationCurve;

		if(FakeWeakenedActorAnimation != null && FakeWeakenedActorHurtAnimation != null)
        {
			FakeWeakenedActorAnimation.animation.Play(FakeWeakenedActorHurtAnimation.name);

        }
		BlackGoddessUIController.Instance.ShowFX(angle, end);
		
		// A killing hit ends the session at once instead of waiting for the countdown.
		if(weakenedActor.CheckIsDead())
		{
		Debug.Log(string.Format("OnSwipe()Call PlayEndEffect()"));
		PlayEndEffect();
		}
	}
	


}
