using System.Collections.Generic;
using DataRow = Galnevia.Common.DataRow;
using DataTable = Galnevia.Common.DataTable;
using Math = System.Math;
using Regex = System.Text.RegularExpressions.Regex;

#if UNITY_EDITOR
using UnityEngine;
#endif

public class ConstDataUtil
{
    /// <summary>VARIABLE_INTEGER row ids of the battle's power and skill-move settings.</summary>
    public enum ConstDataType
    {
        CD_SKILL_MOVE = 9001,
        POWER_MAX = 9002,
        POWER_COST = 9003,
        POWER_REDUCE = 9004,
        POWER_TIME = 9005,
    }

    /// <summary>SKILL_DATA full id (as LoadSkillData takes it) of the skill a weakened enemy gets.</summary>
    public enum ConstWeakSKill
    {
        WEAK_SKILL = 309001,
    }

    public const int MAX_ELEMENT_NUM = 6;

    private const string        CARD_ICON_PREFIX    = "MAIN_";
    private const string        CARD_CHEST_PREFIX   = "CHEST_";     // 仓库
    private const int           MAX_NAME_LENGTH     = 10;           // 默认的角色最长命名字符数

    public static int MAX_LEVEL { get { return GetIVariable(3); } }
    public static string DefaultBGM { get { return "MAINCITY"; } }

    public static Galnevia.Common.ConstDataReader   DataReader   { get { return Galnevia.Common.ConstDataReader.Instance; } }

    // 编解码
    public static int FullToHalf(int fullID) { return fullID % 100000; }
    public static int HalfToFull(int halfID, int tableID) { return (GetTableID(halfID) != 0) ? halfID : tableID * 100000 + halfID; }
    public static string GetMessage(int id)
    {
        id                              = FullToHalf(id);
        ERROR_MESSAGE row               = Galnevia.Common.ConstDataReader.Instance.GetRow<ERROR_MESSAGE>((int)ConstDataTables.ERROR_MESSAGE, id);
        return (null != row) ? row.s_ErrMsg : null;
    }
    public static int GetTableID(int fullID) { return fullID / 100000; }

    // 技能
    public static string GetSkillIcon(int skillID)
    {
        skillID                     = FullToHalf(skillID);
        SKILL_DATA row              = DataReader.GetRow<SKILL_DATA>((int)ConstDataTables.SKILL_DATA, skillID);
        return (null != row) ? row.s_ICON : null;
    }

    // 主动技能
    public static string GetTalentIcon(int talentID)
    {
        talentID                    = FullToHalf(talentID);
        TALENT row                  = DataReader.GetRow<TALENT>((int)ConstDataTables.TALENT, talentID);
        return (null != row) ? row.s_ICON : null;
    }

    // 抽卡
    public static string GetGachaIcon(int gachaListID)
    {
        gachaListID                 = FullToHalf(gachaListID);
        GACHA_LIST row              = DataReader.GetRow<GACHA_LIST>((int)ConstDataTables.GACHA_LIST, gachaListID);
        return (null != row) ? row.s_ICON : string.Empty;
    }

    // 技能名称
    public static string GetSkillName(int skillID)
    {
        skillID                     = FullToHalf(skillID);
        SKILL_TIPS row              = DataReader.GetRow<SKILL_TIPS>((int)ConstDataTables.SKILL_TIPS, skillID);
        return (null != row) ? row.s_NAME : string.Empty;
    }

    // 设施（培育所）
    public static string GetFacilityIcon(int id)
    {
        id                          = FullToHalf(id);
        DEVELOPLAB row              = DataReader.GetRow<DEVELOPLAB>((int)ConstDataTables.DEVELOPLAB, id);
        return (null != row) ? row.s_ICON : string.Empty;
    }

    // 图鉴
    public static string GetIIIustrationsName(int id)
    {
        id                          = FullToHalf(id);
        IIIUSTRATIONS row           = DataReader.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, id);
        return (null != row) ? GetCardName(row.n_EXCHANGE_ID) : string.Empty;
    }

    // 图鉴
    public static string GetIIIustrationsIconName(int id)
    {
        id                          = FullToHalf(id);
        IIIUSTRATIONS row           = DataReader.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, id);
        return (null != row) ? GetCardIcon(row.n_EXCHANGE_ID) : string.Empty;
    }

    // FullID To HalfID
    public static int GetCardIDbyIIIustrationsID(int id)
    {
        id                          = FullToHalf(id);
        IIIUSTRATIONS row           = DataReader.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, id);
        return (null != row) ? row.n_EXCHANGE_ID : 0;
    }

    // 卡牌信息
    public static string GetCardName(int cardID)
    {
        cardID                      = FullToHalf(cardID);
        CARD_NAME row               = DataReader.GetRow<CARD_NAME>((int)ConstDataTables.CARD_NAME, cardID);
        return (null != row) ? row.s_NAME : string.Empty;
    }
    public static string GetCardTip(int cardID)
    {
        cardID                      = FullToHalf(cardID);
        CARD_NAME row               = DataReader.GetRow<CARD_NAME>((int)ConstDataTables.CARD_NAME, cardID);
        return (null != row) ? row.s_TIP : string.Empty;
    }
    public static int GetCardType(int cardID)
    {
        cardID                      = FullToHalf(cardID);
        CARD_DATA row               = DataReader.GetRow<CARD_DATA>((int)ConstDataTables.CARD_DATA, cardID);
        return (null != row) ? row.n_ROLE_TYPE : 0;
    }
    // 卡牌头像图标
    public static string GetCardIcon(int cardID, int textureID = -1)
    {
        string model                = GetCardAvatar(cardID, textureID);
        return (null != model) ? CARD_ICON_PREFIX + model : string.Empty;
    }

    public static string GetMobIcon(int mobID, int textureID = -1)
    {
        string model = GetMobAvatar(mobID, textureID);
        return (null != model) ? CARD_ICON_PREFIX + model : string.Empty;
    }

    public static string GetMobAvatar(int mobID, int textureID)
    {
        if (mobID <= 0) { return null; }
        mobID                       = FullToHalf(mobID);
        MOB_DATA mob                = DataReader.GetRow<MOB_DATA>((int)ConstDataTables.MOB_DATA, mobID);
        if (null == mob) { return null; }
        if (textureID < 0) { textureID = mob.n_TEXTURES; }      // 没有指定贴图，用表内设定的默认值
        textureID                   = Math.Max(textureID, 0);
        return mob.s_MODEL + "_" + textureID;
    }

    // 仓库卡牌ICON
    public static string GetChestIcon(int cardID, int textureID = -1)
    {
        string model                = GetCardAvatar(cardID, textureID);
        return (null != model) ? CARD_CHEST_PREFIX + model : null;
    }
    
    // 卡牌角色美术
    public static string GetCardAvatar(int cardID, int textureID)
    {
        if (cardID <= 0) { return null; }

        // 处理图鉴的ID
        if (GetTableID(cardID) == (int)ConstDataTables.IIIUSTRATIONS)
        {
            IIIUSTRATIONS iii       = DataReader.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, FullToHalf(cardID));
            if (null == iii) { return null; }
            cardID                  = iii.n_EXCHANGE_ID;
        }

        // 找角色数据
        cardID                      = FullToHalf(cardID);
        CARD_DATA card              = DataReader.GetRow<CARD_DATA>((int)ConstDataTables.CARD_DATA, cardID);
        if (null == card) { return null; }
        if (textureID < 0) { textureID = card.n_TEXTURES; }        // 没有指定贴图，用表内设定的默认值
        textureID                   = Math.Max(textureID, 0);

        // 返回贴图名
        return card.s_MODEL + "_" + textureID;
    }

    // 卡牌角色美术
    public static string GetCardAvatar(int cardID)
    {
        if (cardID <= 0) { return null; }
        cardID                      = FullToHalf(cardID);
        CARD_DATA card              = DataReader.GetRow<CARD_DATA>((int)ConstDataTables.CARD_DATA, cardID);
        return (null != card) ? card.s_MODEL : string.Empty;
    }

    // 道具
    public static string GetItemIcon(int itemID)
    {
        ITEM_DATA row               = DataReader.GetRow<ITEM_DATA>((int)ConstDataTables.ITEM_DATA, FullToHalf(itemID));
        return (null != row) ? row.s_ICON : string.Empty;
    }

    // ---------------------("强化属性"的小图标显示)---------------------
    public static string GetStrengthenAttrIcon(int iStrengthenAttrID, int StrengthenType)
    {
        STRENGTHEN_INFO row = DataReader.GetRow<STRENGTHEN_INFO>((int)ConstDataTables.STRENGTHEN_INFO, FullToHalf(iStrengthenAttrID));
        switch ((byte)StrengthenType)
        {
            case (int)CardStrengthenController.EnhanceType.ATTR_ATK:
                return (null != row) ? row.s_ICON_ATK : string.Empty;
            case (int)CardStrengthenController.EnhanceType.ATTR_DEF:
                return (null != row) ? row.s_ICON_DEF : string.Empty;
            case (int)CardStrengthenController.EnhanceType.ATTR_HP:
                return (null != row) ? row.s_ICON_HP : string.Empty;
        }
        return string.Empty;
    }

    // 日程活动按类型对应图标名
    public static string GetActivityQuestActivityIconName(int type)
    {
        if (type == (int)ConstDataTables.VIPPROGRAM)
        {
            return "U_MAIN_052_02_01";
        }
        if (type == (int)ConstDataTables.ADVENTUREPROGRAM)
        {
            return "U_MAIN_052_02_02";
        }
        if (type == (int)ConstDataTables.MONEYPROGRAM)
        {
            return "U_MAIN_052_02_03";
        }
        if (type == (int)ConstDataTables.CONSENTRATIONPROGRAM)
        {
            return "U_MAIN_052_02_04";
        }
        if (type == (int)ConstDataTables.POLICIESPROGRAM)
        {
            return "U_MAIN_052_02_05";
        }
        if (type == (int)ConstDataTables.FlICKLEPROGRAM)
        {
            return "U_MAIN_052_02_06";
        }
        if (type == (int)ConstDataTables.ARENAPROGRAM)
        {
            return "U_MAIN_052_02_07";
        }
        if (type == (int)ConstDataTables.PVPPROGRAM)
        {
            return "U_MAIN_052_02_08";
        }
        if (type == (int)ConstDataTables.ADVENTUREEVENTPROGRAM)
        {
            return "U_MAIN_052_02_09";
        }
        if (type == (int)ConstDataTables.MONEYEVENTPROGRAM)
        {
            return "U_MAIN_052_02_10";
        }
        return string.Empty;
    }
    // ---------------------("玩家等级有关"的常用方法)---------------------
    public static int GetPlayerLevel(int exp, int fromLevel = 1)
    {
        int level = 1;
        for (int i = fromLevel; i <= ConstDataUtil.MAX_LEVEL; ++i)
        {
            LEVEL_DATA row = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, i);
            if (null == row) { continue; }
            int needExp = row.n_TOTALEXP;
            if (exp < needExp) { break; }
            level = i;
        }
        return level;
    }

    // ---------------------(etc's Get 10 level,  exp, cost, fragment with level)---------------------

    public static int GetCardLevel(int exp, int rare, int fromLevel = 1)
    {
        if (rare <= 0) { return 1; }

        int level           = 1;
        int maxLevel        = GetLvCapByRare(rare);
        for (int i = fromLevel; i <= maxLevel; ++i)
        {
            LEVEL_DATA row  = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, i);
            if (null == row) { continue; }
            int needExp     = row.n_ROLE_TOTALEXP;
            if (exp < needExp) { break; }
            level           = i;
        }
        return level;
    }

    public static string GetMobName(int mobID)
    {
        MOB_NAME mob                = DataReader.GetRow<MOB_NAME>((int)ConstDataTables.MOB_NAME, FullToHalf(mobID));
        return (null != mob) ? mob.s_NAME : string.Empty;
    }

    public static int GetExpForLevel(int level, bool isPlayer = false)
    {
        LEVEL_DATA row = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, level);
        return (null != row)
               ? (isPlayer) ? row.n_TOTALEXP : row.n_ROLE_TOTALEXP
               : -1;
    }

    /// <summary>
    /// 角色合成等级的“合成费”
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetCardFusionCostForLevel(int level)
    {
        LEVEL_DATA row = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, level);
        return (null != row)
                ? row.n_MONEY
                : -1;
    }

    public static int GetExtraRareCost(int rare)
    {
        if (rare == 1)  {   return 0;   }
        string variableName = "ROLE_COST_RANGUP" + rare;
        return ConstDataUtil.GetIVariable(variableName);
    }
    
    public static int GetLvCapByRare(int rare)
    {
        string variableName         = "ROLE_MAX_LEVEL" + rare;
        return GetIVariable(variableName);
    }
    
    public static string GetItemName(int itemID)
    {
        itemID                      = FullToHalf(itemID);
        ITEM_NAME item              = DataReader.GetRow<ITEM_NAME>((int)ConstDataTables.ITEM_NAME, itemID);
        return (null != item) ? item.s_NAME : string.Empty;
    }

    public static string GetItemInfo(int itemID)
    {
        itemID                      = FullToHalf(itemID);
        ITEM_NAME item              = DataReader.GetRow<ITEM_NAME>((int)ConstDataTables.ITEM_NAME, itemID);
        return (null != item) ? item.s_TIP : null;
    }

    public static int GetItemSellPrice(int itemID)
    {
        itemID                      = FullToHalf(itemID);
        ITEM_DATA item              = DataReader.GetRow<ITEM_DATA>((int)ConstDataTables.ITEM_DATA, itemID);
        return (null != item) ? item.n_PRICE_BUY : 0;
    }

    public static int GetCardLevelExp(int level, int rare)
    {
        if (level > MAX_LEVEL)   { return 0; }
        LEVEL_DATA row = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, level);
        return (null != row) ? row.Field<int>("n_STAR" + rare + "_TOTALEXP") : -1;
    }

    // ---------------------(between ID and Object)---------------------
    public static T GetRowData<T>(int nFullID) where T : DataRow
    {
        return DataReader.GetRowByFullID<T>(nFullID);
    }

    public static T GetRowData<T>(ConstDataTables tableID, int id) where T : DataRow
    {
        return DataReader.GetRow<T>((int)tableID, id);
    }

    public static DataRow GetRowData(ConstDataTables tableID, int id)
    {
        return DataReader.GetRow<DataRow>((int)tableID, id);
    }

    public static DataRow GetRowData(int fullID)
    {
        return DataReader.GetRowByFullID<DataRow>(fullID);
    }

    public static int GetPlayerMaxAP(int level)
    {
        LEVEL_DATA row = DataReader.GetRow<LEVEL_DATA>((int)ConstDataTables.LEVEL_DATA, level);
        return (null != row) ? row.n_MAX_ACT : 0;
    }

    // 用变量表里面的文字来解析
    public static Dictionary<int, Dictionary<int, string>> dicVariableText = null;

    // 根据变量组和变量编号返回文字
    public static string GetVariableText(int iGroup, int iVar)
    {
        if (null == dicVariableText)
        {
            DataTable table         = Galnevia.Common.ConstDataReader.Instance.GetTable((int)ConstDataTables.TIP_VARIABLES);
            if (null == table) { return string.Empty; }
            dicVariableText         = new Dictionary<int, Dictionary<int, string>>();
            foreach (TIP_VARIABLE var in table)
            {
                string word         = var.s_VARIABLE_WORD;
                int id              = var.n_VARIABLE_ID;
                int groupid         = var.n_GROUP_ID;
                if (dicVariableText.ContainsKey(groupid))
                {
                    if (false == dicVariableText[groupid].ContainsKey(id))
                    {
                        dicVariableText[groupid].Add(id, word);
                    }
                    continue;
                }
                Dictionary<int, string> textDic = new Dictionary<int, string>();
                textDic.Add(id, word);
                dicVariableText.Add(groupid, textDic);
            }
        }

        if (dicVariableText.ContainsKey(iGroup) == true)
        {
            if (dicVariableText[iGroup].ContainsKey(iVar) == true)
            {
                return dicVariableText[iGroup][iVar];
            }
        }

        return string.Empty;
    }

    // 技能文字
    public static string GetSkillText(int n_ID)
    {
        SKILL_TIPS skillText = GetRowData<SKILL_TIPS>(ConstDataTables.SKILL_TIPS, n_ID);
        return (null != skillText) ? skillText.s_NAME : string.Empty;
    }

    // 技能说明
    public static string GetSkillContent(int n_ID)
    {
        n_ID                    = FullToHalf(n_ID);
        SKILL_TIPS skillText    = GetRowData<SKILL_TIPS>(ConstDataTables.SKILL_TIPS, n_ID);
        return (null != skillText) ? skillText.s_CONTENT : string.Empty;
    }

    //从表UI_MESSAGE中取得UI显示文字
    public static string GetUIText(int id)
    {
        UI_MESSAGE root = GetRowData<UI_MESSAGE>(ConstDataTables.UI_MESSAGE, id);
        return (null != root) ? root.s_UI_WORDS : "TEXT_NOT_FOUND_ID=" + id;
    }

    public static string GetUIText(int id, params object[] datas)
    {
        string str      = GetUIText(id);
        return StringParseUtil.Parse(str, datas);
    }

    // 教程
    public static string GetTutorialTip(int id)
    {
        TEACH_MESSAGE tip = GetRowData<TEACH_MESSAGE>(ConstDataTables.TEACH_MESSAGE, id);
        return (null != tip) ? tip.s_TEXT : "TEXT_NOT_FOUND_ID=" + id;
    }

    // 找对应的variable整数值
    public static int GetIVariable(int n_ID)
    {
        VARIABLE_INTEGER var = GetRowData<VARIABLE_INTEGER>(ConstDataTables.VARIABLE_INTEGER, n_ID);
        return (null != var) ? var.n_VALUE_VARIABLE : -9999;
    }

    // 根据名称找对应的variable整数值
    public static int GetIVariable(string varName)
    {
        VARIABLE_INTEGER var = DataReader.GetRow<VARIABLE_INTEGER>((int)ConstDataTables.VARIABLE_INTEGER, "s_NAME_VARIABLE", varName);
        return (null != var) ? var.n_VALUE_VARIABLE : -9999;
    }

    // 根据名称找对应的variable整数值
    public static int GetIVariable(string varName, int defaultValue)
    {
        int v = GetIVariable(varName);
        v = v < 0
          ? defaultValue
          : v
          ;
        return v;
    }

    // 找对应的variable浮点数值
    public static float GetFVariable(int n_ID)
    {
        VARIABLE_FLOT var   = GetRowData<VARIABLE_FLOT>(ConstDataTables.VARIABLE_FLOT, n_ID);
        return (null != var) ? var.f_VALUE_VARIABLE : -9999f;
    }

    // 根据名称找对应的variable浮点数值
    public static float GetFVariable(string varName)
    {
        VARIABLE_FLOT var   = DataReader.GetRow<VARIABLE_FLOT>((int)ConstDataTables.VARIABLE_FLOT, "s_NAME_VARIABLE", varName);
        return (null != var) ? var.f_VALUE_VARIABLE : -9999f;
    }

    // 根据名称找对应的variable浮点数值
    public static float GetFVariable(string varName, float defaultVal)
    {
        float v = GetFVariable(varName);
        v = v < 0f
          ? defaultVal
          : v
          ;
        return v;
    }

    // 根据装备ID，获得对应的武器模型、类型、模型贴图编号
    public static void GetWeaponAvatarInfo(int fullID, ref string weaponModelName, ref int weaponType, ref int weaponTextureID)
    {
        // 功能变更需求书3_3.12
        int n_ID            = FullToHalf(fullID);

        ITEM_DATA item      = GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, n_ID);
        if (null == item)   { return; }

        weaponModelName     = item.s_WEP_MODEL;
        weaponTextureID     = item.n_WEP_TEXTURES;
        weaponType          = item.n_TAG;
    }

    // 根据改mobID 取得怪物图鉴升级碎片组 Table-ID
    public static int GetFragmentIDFromMobID(int mobID)
    {
        MOB_DATA r                  = GetRowData<MOB_DATA>(ConstDataTables.MOB_DATA, mobID);
        return (null != r) ? r.n_IIIUSTRATIONS : -1;
    }

    public static string GetFragmentIconNameFromMobID(int mobID)
    {
        int fragmentID = GetFragmentIDFromMobID(mobID);
        if (fragmentID <= 0) { return string.Empty; }
        DataRow fragmentRow         = GetRowData(fragmentID);
        return (null != fragmentRow)
                ? GetCardIcon(fragmentRow.Field<int>("n_EXCHANGE_ID"))
                : string.Empty
                ;
    }

    // 检查名字里面有没有带“脏字”
    public static bool CheckDirtyWord(string msg)
    {
        DataTable table             = DataReader.GetTable("TEXT_FILTER");
        if (null == table) { return false; }

        foreach (TEXT_FILTER filter in table)
        {
            string word             = filter.s_TEXT;
            if (msg.Contains(word)) { return true; }
        }
        return false;
    }

    // 检查名字里面有没有带“脏字”
    public static bool CheckDirtyName(string name)
    {
        if (string.IsNullOrEmpty(name)) { return true; }

        int len                     = GetIVariable(236);
        len                         = (len < 0)
                                      ? MAX_NAME_LENGTH
                                      : len
                                      ;
        if (name.Length > len)
        {
            return true;
        }

        if (Regex.IsMatch(name, "^[〃-々ゝ-ゞ0-9A-Za-zぁ-ゖァ-ヶㄅ-ㄩー-ヾ㐀-䶵一-鿋\uF900-\uFA6D]*$") == false)
        {
            return true;
        }

        return CheckDirtyWord(name);
    }

    //增加以後之UI所使用之前景、背景用CELL數量增加
    //武器的画背景
    public static string GetEquipmentBackgrounIconName(int equipmentType)
    {
        return string.Format("ICON_EQUIP_{0}", equipmentType);
    }

    //最強度的画背景
    public static string GetIntensityIconName(int intensity)
    {
        return string.Format("ICON_INTENSITY_{0}", intensity);
    }

    //最強度字串
    public static string GetIntensityWord(int intensity)
    {
        if (intensity == (int)CardIntensity.KIND.NONE)
        {
            return "E";
        }
        if (intensity == (int)CardIntensity.KIND.INC)
        {
            return "D";
        }
        if (intensity == (int)CardIntensity.KIND.NORMAL)
        {
            return "C";
        }
        if (intensity == (int)CardIntensity.KIND.HIGH)
        {
            return "B";
        }
        if (intensity == (int)CardIntensity.KIND.VERY_HIGH)
        {
            return "A";
        }
        if (intensity == (int)CardIntensity.KIND.EXTRA_HIGH)
        {
            return "S";
        }
        return string.Empty;
    }

    //最強度整體画
    public static string GetIntensityIconNameWithBG(int intensity)
    {
        if (intensity == (int)CardIntensity.KIND.NONE)
        {
            return "U_MAIN011_02_1E";
        }
        if (intensity == (int)CardIntensity.KIND.INC)
        {
            return "U_MAIN011_02_2D";
        }
        if (intensity == (int)CardIntensity.KIND.NORMAL)
        {
            return "U_MAIN011_02_3C";
        }
        if (intensity == (int)CardIntensity.KIND.HIGH)
        {
            return "U_MAIN011_02_4D";
        }
        if (intensity == (int)CardIntensity.KIND.VERY_HIGH)
        {
            return "U_MAIN011_02_5A";
        }
        if (intensity == (int)CardIntensity.KIND.EXTRA_HIGH)
        {
            return "U_MAIN011_02_6S";
        }
        return string.Empty;
    }
    

    //职业画图片
    public static string GetClassIconName(DivinaMProtocol.RoleType role, int field)
    {
        int r                       = 0;
        if (role == DivinaMProtocol.RoleType.TANK)
        {
            r = 0;
        }
        else
        if (role == DivinaMProtocol.RoleType.MELEE)
        {
            r = 1;
        }
        else
        if (role == DivinaMProtocol.RoleType.MAGIC)
        {
            r = 2;
        }
        else
        if (role == DivinaMProtocol.RoleType.HEAL)
        {
            r = 3;
        }
        else
        { return string.Empty; }

        int f                       = 0;
        if (field == 1)
        { f = 1; }
        else
        if (field == 2)
        { f = 2; }
        else
        if (field == 4)
        { f = 3; }
        else
        if (field == 8)
        { f = 4; }
        else
        if (field == 16)
        { f = 5; }
        else
        if (field == 32)
        { f = 6; }
        else
        { return string.Empty; }

        return string.Format("ICON_ROLE_{0}{1}", r, f);
    }

    // 场景名
    public static string GetSceneName(int sceneID)
    {
        sceneID                     = FullToHalf(sceneID);
        SCENE_NAME root             = ConstDataUtil.GetRowData<SCENE_NAME>(ConstDataTables.SCENE_NAME, sceneID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 战斗名
    public static string GetStageName(int stageID)
    {
        stageID                     = FullToHalf(stageID);
        STAGE_NAME root             = ConstDataUtil.GetRowData<STAGE_NAME>(ConstDataTables.STAGE_NAME, stageID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 技能
    private static Dictionary<int, Dictionary<int, int>> dicSkillGroupToID = null;
    public static int GetSkillIDBySkillGroupAndLv(int skillGroup, int lv)
    {
        if (null == dicSkillGroupToID)
        {
            DataTable table         = DataReader.GetTable((int)ConstDataTables.SKILL_DATA);
            if (null == table) { return 0; }
            dicSkillGroupToID       = new Dictionary<int, Dictionary<int, int>>();
            foreach (SKILL_DATA skill in table)
            {
                int skillID         = skill.n_ID;
                int skillGroupId    = skill.n_SKILLGROUP;
                int skillLv         = skill.n_SKILL_LV;
                if (skillGroupId == 0)
                {
                    continue;
                }

                if (dicSkillGroupToID.ContainsKey(skillGroupId))
                {
                    if (false == dicSkillGroupToID[skillGroupId].ContainsKey(skillLv))
                    {
                        dicSkillGroupToID[skillGroupId].Add(skillLv, skillID);
                    }
                    else
                    {
#if UNITY_EDITOR
                        Debug.LogWarning("Same skill group " + skillGroupId + skillLv + " " + skillID);
#endif
                    }
                    continue;
                }

                Dictionary<int, int> dicSkill = new Dictionary<int, int>();
                dicSkill.Add(skillLv, skillID);
                dicSkillGroupToID.Add(skillGroupId, dicSkill);
            }
        }

        skillGroup                  = FullToHalf(skillGroup);
        if (dicSkillGroupToID.ContainsKey(skillGroup) && dicSkillGroupToID[skillGroup].ContainsKey(lv))
        {
            return dicSkillGroupToID[skillGroup][lv];
        }

        return 0;
    }

    // 行程活动
    public static string GetActivityName(int activityID)
    {
        activityID                  = FullToHalf(activityID);
        SCHEDULE_ACTIVITY_NAME root = ConstDataUtil.GetRowData<SCHEDULE_ACTIVITY_NAME>(ConstDataTables.SCHEDULE_ACTIVITY_NAME, activityID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 地图
    public static string GetMapName(int mapID)
    {
        mapID                       = FullToHalf(mapID);
        MAP_NAME root               = ConstDataUtil.GetRowData<MAP_NAME>(ConstDataTables.MAP_NAME, mapID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 区域
    public static string GetAreaName(int areaID)
    {
        areaID                      = FullToHalf(areaID);
        AREA_NAME root              = ConstDataUtil.GetRowData<AREA_NAME>(ConstDataTables.AREA_NAME, areaID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 数据表字段解析
    public static T ParseCol<T>(DataRow Row, string sColName)
    {
        T v = default(T);
        if (null == Row) { return v; }
        return (string.IsNullOrEmpty(sColName)) ? v : Row.Field<T>(sColName);
    }

    // 检查1：武器类型为徒手 找默认动画
    static public string GetAnimationName(ActorAnimation animationType, WeaponTypeEnum weaponType, string actorModelName, int gender)
    {
        string animationName        = animationType.ToString();

        if (actorModelName.StartsWith("PH"))
        {
            if (weaponType == WeaponTypeEnum.None)
            {
                weaponType          = WeaponTypeEnum.TWO;
            }
            animationName           = string.Format("{0}_{1}_{2}", (gender == (int)PlayerGender.MALE) ? "H" : "F", animationName, weaponType.ToString());
        }

        return animationName;
    }

    // 壁荷ID里面找魔法区域
    public static int GetMagicArea(int CardID)
    {
        CardID                      = FullToHalf(CardID);
        CARD_DATA CardData          = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, CardID);
        return (null != CardData) ? CardData.n_MAGICAREA : 0;
    }

    // 壁荷ID里面找到对应的壁荷数据
    public static int GetCardCostByID(int CardID, int rare = 1)
    {
        CardID                      = FullToHalf(CardID);
        CARD_DATA CardData          = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, CardID);
        return (null != CardData) ? (CardData.n_COST + ConstDataUtil.GetExtraRareCost(rare)) : 0;
    }

    // 壁荷ID里面找到对应的壁荷数据
    public static int GetRoleType(int CardID)
    {
        CardID                      = FullToHalf(CardID);
        CARD_DATA CardData          = ConstDataUtil.GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, CardID);
        return (null != CardData) ? CardData.n_ROLE_TYPE : 0;
    }

    // 通过物品ID获取该武器类型
    public static WeaponTypeEnum GetWeaponType(int weaponID)
    {
        weaponID                    = FullToHalf(weaponID);
        ITEM_DATA itemData          = ConstDataUtil.GetRowData<ITEM_DATA>(ConstDataTables.ITEM_DATA, weaponID);
        return (null != itemData) ? (WeaponTypeEnum)itemData.n_TAG : 0;
    }

    //取得分館名稱
    public static string GetAchievementName(int achievementID)
    {
        achievementID               = FullToHalf(achievementID);
        ACHIEVEMENT_TIP root        = ConstDataUtil.GetRowData<ACHIEVEMENT_TIP>(ConstDataTables.ACHIEVEMENT_TIP, achievementID);
        return (null != root) ? root.s_NAME : string.Empty;
    }

    // 卡牌贴图
    public static int GetCardTextureID(int cardID, int grade, bool fixMax = true)
    {
        cardID                      = FullToHalf(cardID);
        // 强化强制变更贴图编号，优先级最高
        int textureID               = grade - 1;
        CARD_DATA data              = GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, cardID);
        if (null != data)
        {
            if (data.n_TEXTURES >= 0)        { textureID = data.n_TEXTURES; }
            if (fixMax)
            {
                textureID               = UnityEngine.Mathf.Min(textureID, data.n_TEXTURE_MAX);
            }
        }
        return textureID;
    }

    // 抽卡名
    public static string GetGachaName(int id)
    {
        id                          = FullToHalf(id);
        GACHA_NAME gacha            = GetRowData<GACHA_NAME>(ConstDataTables.GACHA_NAME, id);
        return (null != gacha) ? gacha.s_TITLE : string.Empty;
    }

    public static STRENGTHEN_INFO GetEnhanceLimitRowByCardLv(int cardLv)
    {
        DataTable strengthenTable = DataReader.GetTable((int)ConstDataTables.STRENGTHEN_INFO);
        if (null != strengthenTable)
        {
            List<STRENGTHEN_INFO> rows              = strengthenTable.ListRows<STRENGTHEN_INFO>();
            STRENGTHEN_INFO info                    = null;
            foreach (STRENGTHEN_INFO row in rows)
            {
                if (row.n_STRENGTHENLV > cardLv)    { break; }
                info = row;
            }
            return info;
        }
        return null;
    }

    public static STRENGTHEN_INFO GetEnhanceLevelByExp(int exp)
    {
        DataTable strengthenTable = DataReader.GetTable((int)ConstDataTables.STRENGTHEN_INFO);
        if (null != strengthenTable)
        {
            List<STRENGTHEN_INFO> rows              = strengthenTable.ListRows<STRENGTHEN_INFO>();
            STRENGTHEN_INFO info                    = null;
            foreach (STRENGTHEN_INFO row in rows)
            {
                info = row;
                if (row.n_EXPERIENCE_MAX >= exp)    { break; }
            }
            return info;
        }
        return null;
    }

    public static STRENGTHEN_INFO GetEnhanceMaxExpByID(int id)
    {
        DataTable strengthenTable = DataReader.GetTable((int)ConstDataTables.STRENGTHEN_INFO);
        if (null != strengthenTable)
        {
            List<STRENGTHEN_INFO> rows              = strengthenTable.ListRows<STRENGTHEN_INFO>();
            STRENGTHEN_INFO info                    = null;
            foreach (STRENGTHEN_INFO row in rows)
            {
                info = row;
                if (row.n_ID >= id)    { break; }
            }
            return info;
        }
        return null;
    }

    public static int GetGalleryIDFromCard(int cardID)
    {
        cardID                  = HalfToFull(cardID, (int)ConstDataTables.CARD_DATA);
        IIIUSTRATIONS Gallery   = DataReader.GetRow<IIIUSTRATIONS>((int)ConstDataTables.IIIUSTRATIONS, "n_EXCHANGE_ID", cardID);
        return (null != Gallery) ? Gallery.n_ID : -1;
    }

    // 取得角色特殊攻击 表演／动作ID
    public static ActorAnimation GetActorSPAnimate(int cardID)
    {
        cardID                  = FullToHalf(cardID);

        CARD_DATA card          = GetRowData<CARD_DATA>(ConstDataTables.CARD_DATA, cardID);
        if (null == card) { return ActorAnimation.ATK; }

        SKILL_DATA skill        = GetRowData<SKILL_DATA>(ConstDataTables.SKILL_DATA, FullToHalf(card.n_SPECIAL_ATK));
        if (null == skill) { return ActorAnimation.ATK; }

        PERFORMANCE fx            = GetRowData<PERFORMANCE>(ConstDataTables.PERFORMANCE, FullToHalf(skill.n_FX));
        return (null != fx && !string.IsNullOrEmpty(fx.s_CASTOUT))
                ? (ActorAnimation)System.Enum.Parse(typeof(ActorAnimation), fx.s_CASTOUT)
                : ActorAnimation.ATK
                ;
    }

    // 取得属性名字
    public static string GetAttrTitleByType(int index, CardStrengthenController.EnhanceType type)
    {
        STRENGTHEN_NAME row         = DataReader.GetRow<STRENGTHEN_NAME>((int)ConstDataTables.STRENGTHEN_NAME, index);
        if (null == row) { return string.Empty; }
        if (type == CardStrengthenController.EnhanceType.ATTR_ATK)
        {
            return row.s_ICON_ATK;
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_DEF)
        {
            return row.s_ICON_DEF;
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_HP)
        {
            return row.s_ICON_HP;
        }
        return string.Empty;
    }

    // 取得属性加值
    public static int GetAttrValueByType(int index, CardStrengthenController.EnhanceType type)
    {
        STRENGTHEN_INFO row         = DataReader.GetRow<STRENGTHEN_INFO>((int)ConstDataTables.STRENGTHEN_INFO, index);
        if (null == row) { return 0; }
        if (type == CardStrengthenController.EnhanceType.ATTR_ATK)
        {
            return row.n_STRENGTHE_ATK;
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_DEF)
        {
            return row.n_STRENGTHE_DEF;
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_HP)
        {
            return row.n_STRENGTHE_HP;
        }
        return 0;
    }

    //属性头像差异
    public static string GetAttrIconNameWithCard(CardStrengthenController.EnhanceType type)
    {
        if (type == CardStrengthenController.EnhanceType.ATTR_ATK)
        {
            return "ICON_ABILITY_2";
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_DEF)
        {
            return "ICON_ABILITY_3";
        }
        else if (type == CardStrengthenController.EnhanceType.ATTR_HP)
        {
            return "ICON_ABILITY_1";
        }
        return string.Empty;
    }

    // 检查当前同伴度的计算是否会溢出成负数
    public static bool CheckFriendPointAvaiable(int sourceValue, int changeValue)
    {
        int d                       = Math.Min((1 << 15) - 1, GetIVariable("FRIENDSHIP_POINT_MAX"));
        return CheckValueAvaiable(sourceValue, changeValue, d);
    }

    // 检查当前金币计算是否会溢出成负数
    public static bool CheckGoldAvaiable(int sourceValue, int changeValue)
    {
        int d                       = Math.Min(int.MaxValue, GetIVariable("MONEY_MAX"));
        return CheckValueAvaiable(sourceValue, changeValue, d);
    }

    // 检查当前钻石计算是否会溢出成负数
    public static bool CheckDiamondAvaiable(int sourceValue, int changeValue)
    {
        int d                       = Math.Min(int.MaxValue, GetIVariable("DIAMOND_MAX"));
        return CheckValueAvaiable(sourceValue, changeValue, d);
    }

    // 检查当前计算是否会溢出成负数
    public static bool CheckValueAvaiable(int sourceValue, int changeValue, int limitedValue)
    {
        try
        {
            int v                   = checked(sourceValue + changeValue);
            return (v <= limitedValue);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 转成十进制
    /// </summary>
    public static double StringToDecimal(string src)
    {
        if (string.IsNullOrEmpty(src))
        {
            return 0;
        }

        double val = 0;
        double.TryParse(Regex.Replace(src, "[^0-9.]", string.Empty), out val);
        return val;
    }

    // 依据属性和学园长等级返回对应的领导技能配置
    public static List<LEADERSKILL_GROUP> GetLeaderSkill(MAGIC_AREA area, int worldtreelv)
    {
        LEADERSKILL_GROUP[] groups  = DataReader.GetRows<LEADERSKILL_GROUP>(68, "n_GROUP", worldtreelv);
        List<LEADERSKILL_GROUP> ret = new List<LEADERSKILL_GROUP>(groups.Length);
        foreach (LEADERSKILL_GROUP g in groups)
        {
            if (g.n_SKILL_ID <= 0) { continue; }
            SKILL_DATA d            = GetRowData<SKILL_DATA>(ConstDataTables.SKILL_DATA, g.n_SKILL_ID);
            if (area > 0 && ((int)area & d.n_SCHOOL) <= 0) { continue; }
            ret.Add(g);
        }
        return ret;
    }
}
