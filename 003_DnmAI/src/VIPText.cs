/*
 * Shows the chosen VIP function's value for the player's current level and refreshes it whenever
 * the VIP level changes while enabled. OnEnable draws once and then subscribes, and OnDisable
 * unsubscribes; a zero value at the current level clears the text instead.
 */
using DivinaMProtocol;
using UnityEngine;

public class VIPText : DNMText
{
    /// <summary>
    /// 功能類型
    /// </summary>
    public VIPFunction functionType;

    /// <summary>
    /// 打開時
    /// </summary>
    private void OnEnable()
    {
        VIPLevelChangedHandler(
            ModuleBase<PlayerDataModule>.Instance.VIPLevel,
            ModuleBase<PlayerDataModule>.Instance.VIPLevel);

        ModuleBase<PlayerDataModule>.Instance.VIPLevelChangedEvent +=
            VIPLevelChangedHandler;
    }

    /// <summary>
    /// 關閉時
    /// </summary>
    private void OnDisable()
    {
        ModuleBase<PlayerDataModule>.Instance.VIPLevelChangedEvent -=
            VIPLevelChangedHandler;
    }

    /// <summary>
    /// VIP等級變更時
    /// </summary>
    private void VIPLevelChangedHandler(int prev, int now)
    {
        if (ModuleBase<PlayerDataModule>.Instance.CurrentVIPInfo
            .GetFunctionValue(functionType) == 0)
        {
            Clean();
            return;
        }

        // The value is shown in percent form, so a raw DropIncrease of 150 appears as 150.
        UpdateText(
            VIPUtility.GetFunctionFixedValue(
                functionType,
                ModuleBase<PlayerDataModule>.Instance.VIPLevel,
                true));
    }
}
