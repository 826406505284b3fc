/// <summary>
/// One skill at one level; the other skill tables are referenced from here by ID.
/// </summary>
public class SKILL_DATA : Galnevia.Common.ConstDataRow<SKILL_DATA>
{
    public int n_ID = 0 ;//编号
    public string s_ICON ;//ICON
    public int n_SKILLGROUP = 0 ;//角色技能ID
    public int n_SKILL_RANG = 0 ;//发动层级0 一层，1 二层，2 三层
    public int n_SKILL_LV = 0 ;//技能等级
    public int n_SKILL_TYPE = 0 ;//技能类型1----通常攻击  2----支援动作  3----行动动作  4----被动技能
    public int n_ROLE_TYPE = 0 ;//角色属性 ：1--攻击型  2--辅助型  3--持久型
    public int n_SCHOOL = 0 ;//系别

    public int n_AUTORUN_TIME = 0 ;//技能触发时间1:行动开始时，2:技能行动开始时 ，3:二一动作开始时，4:受到通常攻击时，5:行动结束时，6:受到治疗时，7:被攻击死亡时
    public int n_CONDITION_CONTEXT = 0 ;//发动条件1:受到指定技能指定 属性通常攻击时，2:角色行动开始时自己所在战场区域 属性为战斗区域时，3:受到区域属性攻击时，4:角色的体力/魔法 低于/高于 设定比率时，5:剩余角色数目为此数值以上时，6:技能技效果对象队伍阵地为 设定数目时 7:每行动 此数值时,8:回合计数X到Y时(Y=0为不 限),9:存在角色战斗不能时,10:前一行动战斗不能时,11:敌方体力魔法之和回合开始高于(低于)一定值触 发),12:玩家回合开始时，13:队友宝石转换触发时,14:角色体力/魔法上升/下降发动，15体力/魔法 差值触发
    public int n_CONDITION_VALUE_X = 0 ;//发动条件数值X配合发动条件进行配置，当技能发动条件改变，该数值的作用形式也会发生变化
    public int n_CONDITION_VALUE_Y = 0 ;//发动条件数值Y配合发动条件进行配置，当技能发动条件改变，该数值的作用形式也会发生变化

    /// <summary>
    /// -1 means the skill can be used once per battle; 0 refreshes the cooldown at the character's
    /// next action.
    /// </summary>
    public int n_COOLDOWN = 0 ;//冷却回合，-1，无限制一场战斗只能使用一次；0：角色下次行动开始时和触发条件后台常规判定开始时，更新技能冷却
    public int n_TARGETING = 0 ;//1 己方，2 敌方
    public int n_MODIFY_RANGE = 0 ;//技能、效果范围调整
    public int n_EFFECT_AREA_TYPE = 0 ;//1.己方全体，2,敌方全体，3,目标一个指定角色，4,目标一个随机角 色，5,群体以某角色为中心增加指定属性对象,6,前线对象（远近无关）,7，写 入以发动角色为中心的指定数值对象（范围包括自身）,8,单体单格,9-自身
    public int n_EFFECT_AREA_RADIUS = 0 ;//群体以某角色为中心增加指定属性对象时,为确定群体范围，以发动角色为中心的菱形对角线长度
    public int n_VALIDTARGET_FLAG = 0 ;//有效对象标识：0：全体男女；1：男性全体；2：男性友军；3：男性敌军；4：女性全体；5：女性友军；6：敌方女性；7：作战性女性；8：非作战女性
    public int n_SCHOOL_FLAG = 0 ;//有效系别标识：0：全属性标识；1：仅该系别；2：非该系别
    public int n_ROLE_FLAG = 0 ;//有效对象属性标识：0：全属性标识；1：仅该属性；2：非该属性
    public int n_INTENSITY_FLAG = 0 ;//有效强度标识：0：全强度标识；1：LV1；2：LV2；3：LV3；4：LV4；5：LV5；6：LV3及以上；7：LV3以下
    public float f_TIME_CASTING = 0.0f ;//技能发动演出时间，以秒为单位无技能并发，则时间重叠
    public int n_COST = 0 ;//发动技能后，发动角色魔法点消耗量魔法不足时，无法发动技能，需要的魔法按合条件角色最大魔法值设定
    public int n_EFFECT_DIRECT = 0 ;//技能直接效果1：HP（HP/100）2：ATK（HP/100）3：DEF（HP/100）4：HP 非百分比（HP/1）5：擅长系数6：真命中率
    /// <summary>
    /// -1 means the effect never expires, 0 means it applies once, and a positive value is the
    /// number of rounds.
    /// </summary>
    public int n_DURATION = 0 ;//持续回合 -1:无限制 0:单次效果 大于0,设定多少回合
    /// <summary>
    /// These three fields hold IDs into the overtime and buff tables, with -1 meaning none.
    /// </summary>
    public int n_EFFECT_OVERTIME = 0 ;//技能持续效果 -1:无
    public int n_EFFECT_BUFF = 0 ;//结果后BUFF -1:无
    public int n_EIGEN_BUFF = 0 ;//3个以上，角色固有BUFF -1:无
    public int n_HATE = 0 ;//仇恨值 Int X值（（0）
    public int n_FX = 0 ;//FXID
    public int n_MOVE_TYPE = 0 ;//移动模式
    public int n_MOVE_RANGE = 0 ;//移动范围
}
