/*
 * Item kinds as single-bit flags that masks combine with bitwise OR.
 */
namespace DivinaMProtocol
{
    public enum ItemType : int
    {
        NONE = 0,
        HEAD_SLOT = 1,
        BODY_SLOT = 2,
        HAND_SLOT = 4,
        FEET_SLOT = 8,
        RING_SLOT = 16,
        WEAPON_SLOT = 32,
        MAIN_SKILL_SLOT = 64,
        SUB_SKILL_SLOT = 128,
        MATERIAL = 256,
        ENHANCE_STONE = 512,
		
        /// <summary>
        /// ALL 1023 sets all ten bits, EQUIPMENT 255 sets the eight slot bits, and
        /// STRENGTHEN_MATERIAL 767 is ALL without MATERIAL (1023 - 256).
        /// </summary>
        ALL = 1023,                             // 全部
        EQUIPMENT = 255,                        // 武器防具裝備卡
        STRENGTHEN_MATERIAL = 767,              // 強化用材料
    }
}
