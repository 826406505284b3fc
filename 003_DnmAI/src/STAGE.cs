/// <summary>
/// Stage definition; the scene IDs point into SCENE_NAME.
/// </summary>
public class STAGE : Galnevia.Common.ConstDataRow<STAGE>
{
    public int n_ID = 0 ;
    public int n_TYPE = 0 ;//关卡状态 1:normal ,2:主线关卡，3:贤者之道，4:普通活动，5:报酬活动，6:限定活动，7:主线活动1,8:主线活动2,9:贤者活动
    public int n_STAGE_NUM = 0 ;//关卡室号（0~ 5)
    public int n_COST = 0 ;//研究资金花费
    /// <summary>
    /// 0 means the stage has no daily limit.
    /// </summary>
    public int n_DAY_TIME = 0 ;//作成关卡专用时，一日重置次数。0为无限制
    public int n_CONDITION_ID = 0 ;//开放条件（作成予定）
    public int n_LEVEL = 0 ;//开放条件（作成予定）
    public int n_ELEMENT_TYPE = 0 ;//0:不推荐 1:擅长 2:一般 3:不擅长
    public int n_SCENE_ID_1 = 0 ;//场景1
    public int n_SCENE_ID_2 = 0 ;//场景2
    public int n_SCENE_ID_3 = 0 ;//场景3
    public int n_SCENE_ID_4 = 0 ;//场景4
    public int n_SCENE_ID_5 = 0 ;//场景5
    public int n_SCENE_ID_6 = 0 ;//场景6
    public string s_SUDDEN_ID ;//突发事件ID
    public int n_MONEY = 0 ;//角色战资金获得（人数分配制）
    public int n_EXP = 0 ;//角色战经验（人数分配制）
    public int n_FINAL_MONEY = 0 ;//最终金钱获得
    public int n_DROP_ID = 0 ;//道具类型ID战败等终止战斗事件发生时，对遗产发生的影响 （被遗产盗取）与EVENT_ID.遗产盗取对象类型，遗产盗取对象ID组一起， 形成定型表达建议0~4：装备；5：能力書
    public int n_DROP_MAX = 0 ;//被遗产盗取时，盗取数量上限与EVENT_ID.遗产盗取数量上限组一起，形成定型表达
    public int n_CHECK_TIME = 0 ;//刷NPC列表时，显示支援技能的数量上限，取值：1～3，确认取 值规则，详见后续表（研究NPC概率）
    public int n_STORY_UNLOCK_ID = 0 ;//开启剧本条件ID 走对应剧本检查（前半战部分）
    /// <summary>
    /// The two story IDs are 0 for none, otherwise in the range 99001 to 99500.
    /// </summary>
    public int n_STORY_ID = 0 ;//战斗开始时剧本ID 对应剧本内事件0：无  99001～99500  剧本ID
    public int n_STORY_END_ID = 0 ;//战斗结束后剧本ID 对应剧本内事件0：无  99001～99500  剧本ID
    public int n_SERVIVE_NUM = 0 ;//（2-7ABC）
    public int n_SERVIVE_NUM_MAX = 0 ;//（2-7ABC）
    public int n_MAIL_ID = 0 ;//馈赠编号 掉落配置表中的独立物品编码 时间到达 掉落概率高于 服务次数上限 独立邮件发送
    public int n_CHARACTER_EXP = 0 ;//角色经验，平均分配给全部登陆角色
    public int n_DROP_RECOMMEND = 0 ;//掉落必定完成次数
    public string s_TC_VER ;//TC版本号
    public string s_JP_VER ;//JP版本号
    public string s_CN_VER ;//CN版本号
}
