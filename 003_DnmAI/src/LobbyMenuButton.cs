/*
 * A lobby menu button that greys itself out and shows a lock message while its feature is
 * unavailable, and opens that feature's page when clicked. GetRequiredMes is the single test: it
 * returns null when the feature is usable, otherwise the text to display. CheckLevelAndSetEnable
 * applies that result to the icon colour, the lock overlay and the label. OnEnable runs the check
 * once and subscribes to the events that can change the result, and OnDisable removes the same
 * subscriptions. OnClick repeats the test before handing off to OnLobbyBtnClick, which is public
 * and static so a page can also be opened without a button instance.
 */
using UnityEngine;

public class LobbyMenuButton : MonoBehaviour {

    /// <summary>
    /// Values start at 1, so a serialized field left at 0 matches no member and falls into the
    /// default branches, which log an error.
    /// </summary>
    public enum LobbyMenuButtonEnum {
        Battle = 1,  // 戰鬥
        Pvp = 2,   // PVP
        Event = 3,  // 活動
        Survival = 4, // 關卡生存
        AssistBattle = 5, // 助戰戰鬥
        TreasureHunt = 6, // 寶物爭奪戰
    }

    /// <summary>
    /// Selects the branch taken by every switch in this class, so it drives lock rules,
    /// subscriptions and the page opened.
    /// </summary>
    [SerializeField] LobbyMenuButtonEnum btnEnum;
    [SerializeField] UISprite iconSprite;
    [SerializeField] UILabel levelLabel;

    [SerializeField]
    GameObject UnableGameObject;

    /// <summary>
    /// Both colours are half alpha; the disabled one halves each RGB channel (0.25 against 0.5) to
    /// dim the icon.
    /// </summary>
    static Color EnableColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    static Color DisableColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);

    void OnEnable() {
        CheckLevelAndSetEnable();

        // Battle and Event have no lock condition in GetRequiredMes, so they subscribe to nothing;
        // the other four re-check whenever the player level changes.
        switch (btnEnum) {
            case LobbyMenuButtonEnum.Battle:
                // 前往戰鬥
                break;
            case LobbyMenuButtonEnum.Pvp:
                // PVP (加上等級限制)
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent += PlayerLevelChangedEventHandler;

                break;
            case LobbyMenuButtonEnum.Event:
                // 活動
                break;
            case LobbyMenuButtonEnum.Survival:
                // 關卡生存
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent += PlayerLevelChangedEventHandler;
                break;
            case LobbyMenuButtonEnum.AssistBattle:
                // 助戰戰鬥
                ModuleBase<AssistModule>.Instance.OnListChanged += CheckLevelAndSetEnable;
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent += PlayerLevelChangedEventHandler;
                break;
            case LobbyMenuButtonEnum.TreasureHunt:
                // 寶物爭奪戰
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent += PlayerLevelChangedEventHandler;
                break;
            default:
                Debug.LogError("未知的功能按鈕：" + btnEnum.ToString());
                break;
        }
    }

    void OnDisable() {
        // Each case must mirror OnEnable, otherwise the module singleton keeps a delegate to this
        // component and calls it while it is disabled or destroyed.
        switch (btnEnum) {
            case LobbyMenuButtonEnum.Battle:
                break;
            case LobbyMenuButtonEnum.Pvp:
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent -= PlayerLevelChangedEventHandler;
                break;
            case LobbyMenuButtonEnum.Event:
                break;
            case LobbyMenuButtonEnum.Survival:
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent -= PlayerLevelChangedEventHandler;
                break;
            case LobbyMenuButtonEnum.AssistBattle:
                ModuleBase<AssistModule>.Instance.OnListChanged -= CheckLevelAndSetEnable;
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent -= PlayerLevelChangedEventHandler;
                break;
            case LobbyMenuButtonEnum.TreasureHunt:
                ModuleBase<PlayerDataModule>.Instance.PlayerLevelChangedEvent -= PlayerLevelChangedEventHandler;
                break;
            default:
                Debug.LogError("未知的功能按鈕：" + btnEnum.ToString());
                break;
        }
    }

    /// <summary>
    /// Both level arguments are ignored; GetRequiredMes recomputes the current level from
    /// experience.
    /// </summary>
    void PlayerLevelChangedEventHandler(int lastLevel, int nowLevel) {
        CheckLevelAndSetEnable();
    }

    void CheckLevelAndSetEnable() {

        // A null result means unlocked; any string is the lock reason and becomes the label text.
        string message = GetRequiredMes(btnEnum);
        if (message == null)
        {
            iconSprite.color = EnableColor;
            NGUITools.SetActive(UnableGameObject, false);
        }
        else
        { 
            iconSprite.color = DisableColor;

            NGUITools.SetActive(UnableGameObject, true);
            // The label is written only when locked, so it keeps its last text while the overlay
            // is hidden.
            levelLabel.text = message;
        }
    }

    /// <summary>
    /// Each locking case derives the player level from PlayerInfoData.Exp through
    /// ConstDataUtil.GetPlayerLevel and compares it with a configured requirement, and only a
    /// strictly lower level locks. Example: with a requirement of 10, level 9 returns the message
    /// and level 10 returns null.
    /// </summary>
    public static string GetRequiredMes(LobbyMenuButtonEnum btnEnum)
    {
        int requireLv = 0;
        int nowLv = 0;
        switch (btnEnum)
        {
            case LobbyMenuButtonEnum.Battle:
                // 前往戰鬥
                return null;

            case LobbyMenuButtonEnum.Pvp:
                // PVP (加上等級限制)
                requireLv = ConstDataUtil.GetIVariable(158);  // PVPアンロックレベル : PVP解禁ユーザーレベル
                nowLv = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
                if (nowLv < requireLv)
                {
                    return ConstDataUtil.GetUIText(842, requireLv);
                }
                else
                    return null;

            case LobbyMenuButtonEnum.Event:
                // 活動
                return null;

            case LobbyMenuButtonEnum.Survival:
                // 關卡生存
                STAGE survivalData = ConstDataUtil.GetRowData<STAGE>(ConstDataTables.STAGE, 20001);
                // A missing stage row gives a requirement of 0, so every level passes.
                requireLv = (survivalData == null) ? 0 : survivalData.n_LEVEL;
                nowLv = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
                if (nowLv < requireLv)
                {
                    return ConstDataUtil.GetUIText(842, requireLv);
                }
                else
                    return null;

            case LobbyMenuButtonEnum.AssistBattle:
                // 助戰戰鬥
                requireLv = ConstDataUtil.GetIVariable("RAID_LV");
                nowLv = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
                if (nowLv < requireLv)
                {
                    return ConstDataUtil.GetUIText(842, requireLv);
                }
                else if (ModuleBase<AssistModule>.Instance.AssistBattleList == null || ModuleBase<AssistModule>.Instance.AssistBattleList.Count <= 0)
                {
                    return ConstDataUtil.GetUIText(843);                     
                }
                else
                    return null;

            case LobbyMenuButtonEnum.TreasureHunt:
                // 寶物爭奪戰
                requireLv = ConstDataUtil.GetIVariable(247);  // 開放等級
                nowLv = ConstDataUtil.GetPlayerLevel(ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Exp, 1);
                if (nowLv < requireLv)
                {
                    return ConstDataUtil.GetUIText(842, requireLv);
                }
                else
                    return null;

            default:
                Debug.LogError("未知的功能按鈕：" + btnEnum.ToString());
                // Unknown values are logged but reported as unlocked, so the button is drawn
                // enabled.
                return null;
        }
    }

    void OnClick() {
        // A click on a locked button does nothing; the reason is already shown on the overlay.
        if (GetRequiredMes(btnEnum) != null)
        {
            return;
        }
        
        OnLobbyBtnClick(btnEnum);
    }

    /// <summary>
    /// No lock conditions are checked here; only OnClick does that before calling.
    /// </summary>
    public static void OnLobbyBtnClick(LobbyMenuButtonEnum btnEnum)
    {
        switch (btnEnum)
        {
            case LobbyMenuButtonEnum.Battle:
                // Battle, Event and TreasureHunt stop when DNMTools.CheckCapacityFull returns
                // true; TreasureHunt passes false to it.
                if (DNMTools.CheckCapacityFull())
                    return;

                // Opens the scene list when the last recorded location was a scene, and the map
                // for any other location.
                if (ModuleBase<WorldModule>.Instance.LastPlayerLocation == LocationType.Scene)
                {
                    Singleton<UIManager>.Instance.OpenNewPage(UIName.SceneList);
                }
                else
                {
                    Singleton<UIManager>.Instance.OpenNewPage(UIName.Map);
                }
                break;
            case LobbyMenuButtonEnum.Pvp:
                Singleton<UIManager>.Instance.OpenNewPage(UIName.PVP_MainPage);
                break;
            case LobbyMenuButtonEnum.Event:
                if (DNMTools.CheckCapacityFull())
                    return;
                Singleton<UIManager>.Instance.OpenNewPage(UIName.Activity);
                break;
            case LobbyMenuButtonEnum.Survival:
                Singleton<UIManager>.Instance.OpenNewPage(UIName.SurvivalStage);
                break;
            case LobbyMenuButtonEnum.AssistBattle:
                // The list is checked again because this public method can be reached without
                // OnClick; an empty list shows a message instead of opening the page.
                if (ModuleBase<AssistModule>.Instance.AssistBattleList == null || ModuleBase<AssistModule>.Instance.AssistBattleList.Count <= 0)
                {
                    DNMTools.ShowMessage(ConstDataUtil.GetUIText(717));          
                    break;
                }
                Singleton<UIManager>.Instance.OpenNewPage(UIName.AssistBattle_Main);
                break;
            case LobbyMenuButtonEnum.TreasureHunt:
                if (DNMTools.CheckCapacityFull(false))
                    return;
                Singleton<UIManager>.Instance.OpenNewPage(UIName.TreasureHunt);
                break;
            default:
                Debug.LogError("未知的功能按鈕：" + btnEnum.ToString());
                break;
        }
    }
}
