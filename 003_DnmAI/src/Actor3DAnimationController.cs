/*
 * Drives a legacy Animation component by mapping each action type to a clip name, then playing,
 * timing and polling clips by action type. CreateAnimationTable needs the component fetched in
 * Awake: for model names starting with PH or MH it strips all clips and loads gender- and
 * weapon-specific ones, otherwise it maps each type to its bare name. PlayAnimation records the
 * current clip, which Update polls each frame so OnFinish fires once that clip stops. The speed
 * and existence methods return quietly when a type has no mapping or its clip is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;


//老式动画播放类
public class Actor3DAnimationController : MonoBehaviour
{
    protected Animation actorAnimation;
    protected string currentAnimationName;  //当前播放动画
    /// <summary>
    /// Maps each action type to a clip name on the Animation component. Each CreateAnimationTable
    /// call overwrites the names for the types it maps.
    /// </summary>
    SortedDictionary<ActorAnimation, string> animationDict = new SortedDictionary<ActorAnimation, string>();
    /// <summary>
    /// Raised from Update, once per recorded clip, on the first frame that clip is no longer
    /// playing.
    /// </summary>
    public Action OnFinish;

    public Actor3DAnimationController()
    {

    }

    public void Awake()
    {
        actorAnimation = GetComponent<Animation>();
    }

    /// <summary>
    /// 创建动画表
    /// </summary>
    public void CreateAnimationTable(string actorModelName, int gender, int weaponType)
    {
        //加载动画 放入字典
        if (string.IsNullOrEmpty(actorModelName))
        {
            return;
        }

        // These models get a fresh clip set: every existing clip is removed before the per-type
        // clips are added.
        if (actorModelName.StartsWith("PH") || actorModelName.StartsWith("MH"))
        {
            actorAnimation.Stop();
            // Names are copied out first so RemoveClip does not change the component's states
            // while they are being enumerated.
            List<string> list = new List<string>();

            foreach (AnimationState state in actorAnimation)
            {
                list.Add(state.name);
            }

            foreach (string name in list)
            {
                actorAnimation.RemoveClip(name);
            }

            actorAnimation.clip = null;
        }

        StringBuilder sb = new StringBuilder();

        // Covers action type values 0 to 19; a value with no enum name converts by ToString to its
        // digits.
        for (int i = 0; i < 20; i++)
        {
            ActorAnimation type = (ActorAnimation)i;

            sb.Remove(0, sb.Length);

            if (actorModelName.StartsWith("PH") || actorModelName.StartsWith("MH"))
            {
                // Key format is gender prefix, type name, weapon suffix: gender 1 with weapon 0
                // gives H_RDY_TWO for RDY, any other gender gives F_RDY_TWO, and a non-zero weapon
                // uses its WeaponTypeEnum name in place of TWO.
                if (gender == 1)
                {
                    sb.Append("H_");
                }
                else
                {
                    sb.Append("F_");
                }
                sb.Append(type.ToString());
                sb.Append("_");

                if (weaponType == 0)
                {
                    sb.Append("TWO");
                }
                else
                {
                    sb.Append(((WeaponTypeEnum)weaponType).ToString());
                }

                string sKey = sb.ToString();
                // The shared asset cache is checked first; a clip loaded from local assets is then
                // cached under its own clip name.
                AnimationClip clip = Singleton<ObjectPoolManager>.Instance.GetPrefab<AnimationClip>(sKey);

                if (clip == null)
                {
                    clip = Singleton<AssetManager>.Instance.GetAssetFromLocal<AnimationClip>(AssetHelper.GetActorAnimationPath(sKey), true, false);
                    if (clip != null)
                    {
                        Singleton<ObjectPoolManager>.Instance.AddPrefab(clip.name, clip);
                    }
                }

                // A clip that could not be found is skipped, yet the type is still mapped below,
                // so IsActExist and PlayAnimation report it as absent rather than failing.
                if (clip != null)
                {
                    actorAnimation.AddClip(clip, sKey);
                }
            }
            else
            {
                // Other models use the bare type name, so their clips must already be on the
                // component under those names.
                sb.Append(type.ToString());
            }

            animationDict[type] = sb.ToString();
        }

        // MH models and all non-human models get the alias clips from ReplaceAnimation; PH models
        // do not.
        if (!actorModelName.StartsWith("PH"))
        {
            ReplaceAnimation();
        }

        //播放待机动画
        PlayAnimation(ActorAnimation.RDY);
    }

    private void OnDestroy()
    {
        animationDict.Clear();
    }

    private void Update()
    {
        // Clearing the name before the callback keeps OnFinish from firing again for the same
        // clip.
        if (!string.IsNullOrEmpty(currentAnimationName))
        {
            if (actorAnimation.IsPlaying(currentAnimationName) == false)
            {
                currentAnimationName = null;
                if (OnFinish != null)
                {
                    OnFinish();
                }
            }
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="animationType">动作类型</param>
    public bool PlayAnimation(ActorAnimation animationType)
    {
        if (animationDict.ContainsKey(animationType))
        {
            // Asking for idle while idle already plays returns false without restarting it; any
            // other action restarts.
            if (actorAnimation.IsPlaying(animationDict[animationType]) && animationType == ActorAnimation.RDY)
            {
                return false;
            }

            // Recorded before the clip check, so for a mapped but missing clip the next Update
            // finds nothing playing and raises OnFinish.
            currentAnimationName = animationDict[animationType];

            if (actorAnimation[currentAnimationName] != null)
            {
                actorAnimation.CrossFade(currentAnimationName, 0.1f);
                if (actorAnimation[animationDict[ActorAnimation.RDY]] != null)
                {
                    // One-shot clips are followed by a queued cross-fade back to idle when an idle
                    // clip exists; looping clips keep playing.
                    if (actorAnimation[currentAnimationName].wrapMode == WrapMode.Once || 
                        actorAnimation[currentAnimationName].wrapMode == WrapMode.Default)
                    {
                        actorAnimation.CrossFadeQueued(animationDict[ActorAnimation.RDY]);
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 检查actorAnimation中指定type的动作是否还在播放
    /// </summary>
    public bool IsPlayIng(ActorAnimation animationType)
    {
        if (animationDict.ContainsKey(animationType))
        {
            if (actorAnimation.IsPlaying(animationDict[animationType]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 随机载入动作速度
    /// </summary>
    public void RandomSpeed(ActorAnimation animationType)
    {
        //判断 animationDict中 是否有 animationType 指向的 动画
        if (animationDict.ContainsKey(animationType) && actorAnimation[animationDict[animationType]] != null)
        {
            actorAnimation[animationDict[animationType]].speed = UnityEngine.Random.Range(0.9f, 1.1f);
        }
    }

    /// <summary>
    /// 设置速度
    /// </summary>
    public void SetSpeed(ActorAnimation animationType, float fSpeed)
    {
        if (animationDict.ContainsKey(animationType) && actorAnimation[animationDict[animationType]] != null)
        {
            actorAnimation[animationDict[animationType]].speed = fSpeed;
        }
    }

    /// <summary>
    /// 设置所有动画的播放速度
    /// </summary>
    public void SetAllAnimationSpeed(float fSpeed)
    {
        // An empty table means CreateAnimationTable has not run, so nothing changes.
        if (animationDict.Count <= 0)
        {
            return;
        }

        if (fSpeed <= 0.0f)
        {
            fSpeed = 0.0f;
        }

        // Clamps into the range 0 to the fight module's maximum: -1 becomes 0 and anything above
        // the maximum becomes the maximum.
        if (fSpeed > Singleton<DnmFightModule>.Instance.m_fActMaxSpeed)
        {
            fSpeed = Singleton<DnmFightModule>.Instance.m_fActMaxSpeed;
        }

        // Applies to every state on the component, including alias clips and clips not in the
        // table.
        foreach (AnimationState item in actorAnimation)
        {
            if (item==null)
            {
                continue;
            }
            item.speed = fSpeed ;
        }
    }

    /// <summary>
    /// 指定type的动作是否存在档期actorAnimaton中
    /// </summary>
    public bool IsActExist(ActorAnimation animationType)
    {
        if (!animationDict.ContainsKey(animationType))
        {
            return false;
        }
        if (actorAnimation[animationDict[animationType]] == null)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Fills missing variants by re-registering an existing clip under the variant name: RUN0 from
    /// RUN, ATK0 from ATK, and both SKL1 and SKL2 from SKL0. A variant is skipped when its source
    /// clip is also missing.
    /// </summary>
    public void ReplaceAnimation()
    {
        //初始化动画
        if (actorAnimation == null)
        {
            return;
        }

        if (actorAnimation["RUN0"] == null)
        {
            AddNewClip("RUN0", "RUN");
        }

        if (actorAnimation["ATK0"] == null)
        {
            AddNewClip("ATK0", "ATK");
        }

        if (actorAnimation["SKL1"] == null)
        {
            AddNewClip("SKL1", "SKL0");
        }

        if (actorAnimation["SKL2"] == null)
        {
            AddNewClip("SKL2", "SKL0");
        }
    }

    //骨骼动画添加新动作
    public bool AddNewClip(string sNewAct, string sGetAct)
    {
        if (actorAnimation == null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(sNewAct) || string.IsNullOrEmpty(sGetAct))
        {
            return false;
        }

        // The same clip is added under the new name, so both names play identical motion.
        AnimationClip curAnim = actorAnimation.GetClip(sGetAct);
        if (curAnim == null)
        {
            return false;
        }
        actorAnimation.AddClip(curAnim, sNewAct);

        return true;
    }
}
