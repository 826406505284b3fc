/*
 * Drives the fountain. A repeating timer compares server time with the module's last harvest time
 * to decide whether the fountain can be harvested and which effect phase to show, and a click
 * sends a harvest request. StartCheck must run before CheckProduced, because it loads the start,
 * end, required-seconds and gap values the check reads. It also cancels any earlier timer and
 * effect. During the tutorial a tutorial request is sent without the availability check.
 */
using System;

using DivinaMProtocol.Territory;

using UnityEngine;

public class FountainController : MonoBehaviour
{
    private DateTime endTime;
    private DateTime startTime;
    private int needSecs;
    private float totalSecs;
    /// <summary>
    /// Set by each CheckProduced call. Outside the tutorial, a harvest request is sent only while
    /// it is true.
    /// </summary>
    private bool isAvaiable;

    private NcEffectOperation effect;
    private int phase = -1;

    public bool IsAvaiable
    {
        get
        {
            return this.isAvaiable;
        }
    }

    private void Awake()
    {
    }

    // Handlers
    private void OnClick()
    {
        SendHarvestCommand();
    }

    public void SendHarvestCommand()
    {
        if (Galnevia.Tutorial.TutorialManager.Instance.IsRunning)
        {
            TutorialHarvestFountainReq info = new TutorialHarvestFountainReq();
            ModuleBase<TerritoryModule>.Instance.SendCommand(info, TutorialHarvestHandler);
        }
        else
        {
            if (IsAvaiable)
            {
                // If the item inventory is full, a message is shown and no request is sent.
                if (ModuleBase<ItemModule>.Instance.IsFull)
                {
                    DNMTools.ShowItemFullMessage();
                    return;
                }

                HarvestFountainReq info = new HarvestFountainReq();
                ModuleBase<TerritoryModule>.Instance.SendCommand(info, HarvestFountainHandler);
            }
        }
    }

    void TutorialHarvestHandler(ServerServiceEvent obj)
    {
        StartCheck();
        PlayHarvestEffect();
    }

    private void OnEnable()
    {
        this.StartCheck();
    }

    private void OnDisable()
    {
        // While the application quits, the UIManager singleton is left untouched.
        if (GameSystem.isApplicationQuit)
        {
            return;
        }

        // Drops any pending tip-view subscription so a disabled fountain ignores view hides.
        Singleton<UIManager>.Instance.HideEndEvent -= this.ViewHideEndHandler;
        this.phase = -1;
        StopCheck();
    }

    public void StopCheck()
    {
        this.CancelInvoke();
        this.CleanEffect();
    }
    
    public void StartCheck()
    {
        StopCheck();
        this.endTime = ModuleBase<TerritoryModule>.Instance.GetFountainEndTime();
        this.startTime = ModuleBase<TerritoryModule>.Instance.GetFountainLastTime();
        this.needSecs = ConstDataUtil.GetIVariable("MYSTERY_NEXT");
        // Span from the last harvest to the end time. The phase choice treats it as 100%.
        this.totalSecs = (float)new TimeSpan(this.endTime.Ticks - this.startTime.Ticks).TotalSeconds;
        int gap = ConstDataUtil.GetIVariable("MYSTERY_GAP");
        float diff = (float)(ServerTime.Date - this.startTime).TotalSeconds;
        // delayTime = diff % gap aligns checks to multiples of gap counted from startTime. For
        // example, gap 60 with 130 s elapsed gives a first tick after 10 s, then one every 60 s.
        // The direct CheckProduced call covers the time before the first tick.
        float delayTime = diff % gap;
        InvokeRepeating("CheckProduced", delayTime, gap);
        CheckProduced();
    }

    /// <summary>
    /// Phases 1 and 2 load their own prefabs, and any other value loads FountainEffect0. The effect
    /// is attached to the parent object.
    /// </summary>
    public void UpdatePhase(int phase)
    {
        if (this.phase == phase)
        {
            return;
        }
        this.phase = phase;
        CleanEffect();
        GameObject prefab = null;
        switch (phase)
        {
            case 1:
                prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("FountainEffect1"), true);
                break;

            case 2:
                prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("FountainEffect2"), true);
                break;

            default:
                prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("FountainEffect0"), true);
                break;
        }
        if (prefab != null)
        {
            this.effect = new NcEffectOperation(this.transform.parent.gameObject, prefab, -1);
            this.effect.Execute();
        }
    }

    private void CleanEffect()
    {
        if (this.effect != null)
        {
            this.effect.Stop();
            this.effect = null;
        }
        this.phase = -1;
    }

    /// <summary>
    /// Below needSecs elapsed, harvest is disallowed and phase 0 is shown. Otherwise the ratio is
    /// the floored percentage of totalSecs already passed: 800 of 1000 s gives 80 and phase 2,
    /// while 790 s gives 79 and phase 1.
    /// </summary>
    private void CheckProduced()
    {
        DateTime cur = ServerTime.Date;
        float total = (float)(cur - this.startTime).TotalSeconds;
        this.isAvaiable = total >= this.needSecs;
        if (this.isAvaiable)
        {
            int ratio = Mathf.FloorToInt(total / this.totalSecs * 100);
            if (ratio >= 80)
            {
                UpdatePhase(2);
            }
            else
            {
                UpdatePhase(1);
            }
        }
        else
        {
            UpdatePhase(0);
        }
    }

    private void HarvestFountainHandler(ServerServiceEvent obj)
    {
        Singleton<UIManager>.Instance.HideEndEvent -= this.ViewHideEndHandler;
        // Removing before adding keeps a single subscription across repeated harvests.
        Singleton<UIManager>.Instance.HideEndEvent += this.ViewHideEndHandler;
        StartCheck();
        // The hit effect plays only when the restarted check finds the fountain no longer ready.
        if (!this.IsAvaiable)
        {
            PlayHarvestEffect();
        }
    }

    private void ViewHideEndHandler(UIView view)
    {
        UIManager.UIViewInfo info = Singleton<UIManager>.Instance.FindViewInfo(view);
        // Only the GetItemTip view ending triggers the capacity check. The subscription is then
        // dropped, so the check runs once per harvest.
        if (info != null && info.Name == UIName.GetItemTip)
        {
            Singleton<UIManager>.Instance.HideEndEvent -= this.ViewHideEndHandler;
            DNMTools.CheckCapacityFull(true);
        }
    }

    private void PlayHarvestEffect()
    {
        GameObject prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("FountainEffect_hit"), true);
        if (prefab != null)
        {
            NGUITools.AddChild(this.transform.parent.gameObject, prefab);
        }
    }
}
