/*
 * Sets the mail list refresh interval, in seconds, as a shared value.
 */
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public static class MailCommonData
    { 
        //每一分钟更新一次邮件
        public static readonly int MailListRequestTimeInterval = 60;
    }
}
