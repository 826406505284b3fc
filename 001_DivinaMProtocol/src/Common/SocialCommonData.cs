/*
 * Shared social settings: request intervals in seconds (1800 is 30 minutes) and list size limits.
 * They are static readonly rather than const, so other assemblies read the current value at run
 * time instead of a copy fixed when they were compiled.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public static class SocialCommonData
    {
        //每隔30分钟记录一次
        public static readonly  int AdventurerRequestTimeInterval=1800;
        public static readonly int AdventurerListLimit=15;
        public static readonly int AdventurerListMinimum = 5;
        //出击时好友上限10
        public static readonly int FriendLimitInPrepareBattle = 10;
        //出击时冒险上限5
        public static readonly int AdventurerLimitInPrepareBattle=5;
        //每隔3分钟记录一次
        public static readonly int ApplyListRequestTimeInterval = 180;
        //每隔60秒记录一次
        public static readonly int FriendNotifyRequestTimeInterval = 60;
        //每隔60秒记录一次
        public static readonly int ComplimentaryAPRequestTimeInterval = 60;
    }
}
