/*
 * Drives the gold mine the same way the fountain controller drives the fountain, with GOLD_NEXT
 * and GOLD_GAP as its constants. A repeating server-time check sets availability and an effect
 * phase, and a click sends a harvest request. Unlike the fountain, there is no inventory-full
 * check and no tip-view follow-up. Phase 0 loads no effect, so nothing is shown before GOLD_NEXT
 * seconds have passed.
 */
using System;

using DivinaMProtocol.Territory;

using UnityEngine;

public class GoldMineController : MonoBehaviour
{
    private DateTime endTime;
    private DateTime startTime;
    private int needSecs;
    private float totalSecs;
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

    private void OnClick()
    {
        SendHarvestCommand();
    }

    private void OnEnable()
    {
        this.StartCheck();
    }

    private void OnDisable()
    {
        this.phase = -1;
        StopCheck();
    }
    
    // Helpers
    public void SendHarvestCommand()
    {
        if (Galnevia.Tutorial.TutorialManager.Instance.IsRunning)
        {
            TutorialHarvestGoldMineReq info = new TutorialHarvestGoldMineReq();
            ModuleBase<TerritoryModule>.Instance.SendCommand(info, TutorialHarvestGoldMineHandler);
        }
        else
        {
            // Outside the tutorial, the request goes out only while IsAvaiable is true. The
            // tutorial request skips that check.
            if (IsAvaiable)
            {
                HarvestGoldMineReq info = new HarvestGoldMineReq();
                ModuleBase<TerritoryModule>.Instance.SendCommand(info, HarvestGoldMineHandler);
            }
        }
    }

    void TutorialHarvestGoldMineHandler(ServerServiceEvent obj)
    {
        StartCheck();
        PlayHarvestEffect();
    }

    public void StopCheck()
    {
        this.CancelInvoke();
        this.CleanEffect();
    }
    
    public void StartCheck()
    {
        // StopCheck first cancels any running InvokeRepeating and effect, so calling StartCheck
        // again never leaves two timers.
        StopCheck();
        this.endTime = ModuleBase<TerritoryModule>.Instance.GetGoldMineEndTime();
        this.startTime = ModuleBase<TerritoryModule>.Instance.GetGoldMineLastTime();
        this.needSecs = ConstDataUtil.GetIVariable("GOLD_NEXT");
        this.totalSecs = (float)new TimeSpan(this.endTime.Ticks - this.startTime.Ticks).TotalSeconds;
        int gap = ConstDataUtil.GetIVariable("GOLD_GAP");
        float diff = (float)(ServerTime.Date - this.startTime).TotalSeconds;
        // For example, GOLD_GAP 300 with 700 s since the last harvest gives a 100 s first delay,
        // aligning later checks to 300 s steps from startTime.
        float delayTime = diff % gap;
        InvokeRepeating("CheckProduced", delayTime, gap);
        CheckProduced();
    }

    public void UpdatePhase(int phase)
    {
        if (this.phase == phase)
        {
            return;
        }
        // Cleanup resets phase to -1, so the new phase is assigned after it.
        CleanEffect();
        this.phase = phase;
        GameObject prefab = null;
        switch (phase)
        {
            case 1:
                prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("GoldEffect1"), true);
                break;

            case 2:
                prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("GoldEffect2"), true);
                break;
        }
        // Phase 0 and any unlisted value leave prefab null, so no effect plays.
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

    private void CheckProduced()
    {
        DateTime cur = ServerTime.Date;
        float total = (float)(cur - this.startTime).TotalSeconds;
        this.isAvaiable = total >= this.needSecs;
        if (this.isAvaiable)
        {
            // Percentage of the last-harvest-to-end span already passed. A value of 80 or more
            // selects phase 2.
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

    private void HarvestGoldMineHandler(ServerServiceEvent obj)
    {
        StartCheck();
        // The hit effect plays only when the restarted check finds the mine not yet ready again.
        if (!this.IsAvaiable)
        {
            PlayHarvestEffect();
        }
    }

    private void PlayHarvestEffect()
    {
        GameObject prefab = AssetManager.Instance.GetAssetFromLocal<GameObject>(AssetHelper.GetFX("GoldEffect_hit"), true);
        if (prefab != null)
        {
            NGUITools.AddChild(this.transform.parent.gameObject, prefab);
        }
    }
}
