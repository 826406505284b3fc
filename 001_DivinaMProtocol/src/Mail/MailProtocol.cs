/*
 * Defines the mail messages: listing mail, retrieving a mail's contents and deleting a mail, each
 * mail named by an Int64 ID. Only the retrieve request overrides GetDBflag; delete and list keep
 * the base value.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.ComponentModel;

namespace DivinaMProtocol.Mail
{
    //Table MailProtocol

    // MailList
    public class MailListReq : GameServerReq
    {
    }

    public class MailListRes : GameServerRes
    {
        //邮件列表
        [DefaultValue(null), JsonName("a")]
        public List<DivinaMProtocol.Common.MailInfo> mListMail;
    }

    // RetrieveMail
    public class RetrieveMailReq : GameServerReq
    {
        //邮件ID
        [DefaultValue(0L), JsonName("a")]
        public Int64 mailID;

        override public long GetDBflag()
        {
            return 5497560236254L;
        }
    }

    /// <summary>
    /// Returns the retrieved mail as a whole MailInfo rather than just its ID.
    /// </summary>
    public class RetrieveMailRes : GameServerRes
    { 
        //被领取邮件信息
        [JsonName("a"), DefaultValue(null)]
        public DivinaMProtocol.Common.MailInfo mail;
    }

    // DeleteMail
    public class DeleteMailReq : GameServerReq
    {
        //邮件ID
        [DefaultValue(0L), JsonName("a")]
        public Int64 mailID;
    }
    /// <summary>
    /// Returns the deleted mail's ID under the request's key a.
    /// </summary>
    public class DeleteMailRes : GameServerRes
    {
        //删除邮件ID
        [DefaultValue(0L), JsonName("a")]
        public Int64 mailID;
    }
}
