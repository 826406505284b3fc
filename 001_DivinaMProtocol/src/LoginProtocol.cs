/*
 * Defines the login server messages: connecting with an account through a chosen login channel,
 * checking the client version, and fetching resource and notice addresses. It also covers the
 * account transfer steps and turning an invite code into a unique account. Every request derives
 * from LoginServerReq and so carries the device version under key "_b". The underscore keeps that
 * key apart from subclass keys such as b. Every response derives from the empty LoginServerRes.
 * The namespace block appears twice, and C# merges both Login blocks into one
 * DivinaMProtocol.Login namespace.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol
{
    //Table LoginProtocol

    public abstract class LoginServerReq : Request
    {
        //当前设备的建馆程序版本号
        [DefaultValue(""), JsonName("_b")]
        public string m_sDeviceVersion;
    }

    namespace Login
    {
        // ConnectToLoginServer
        public class ConnectToLoginServerReq : LoginServerReq
        {
            // 指定建馆ID通过指定的渠道进行登陆
            public enum Login_Type : Int32
            {
                /// <summary>
                /// The values run from 0 to 9, plus -1. All of them fit the Int16 login-type field
                /// below, so a value needs a cast to Int16 before it is stored there.
                /// </summary>
                login_FaceBook = 0,
                login_Twitter = 1,
                login_AccountPassword = 2,
                login_UnityID = 3,
                login_Bilibili_Apple = 4,
                login_Bilibili_Android = 5,
                login_Bilibili_ShareJoy = 6,
                login_Bilibili_UO = 7,
                login_Tencent_QQ = 8,
                login_Tencent_Weixin = 9,
                /// <summary>No login way chosen yet.</summary>
                LT_OTHER = -1,
            }

            // 使用指定渠道的帐号和密码登录
            [DefaultValue(""), JsonName("a")]
            public string m_strAccount;

            [DefaultValue(""), JsonName("b")]
            public string m_strPassword;

            // 登录类型
            [DefaultValue(0), JsonName("c")]
            public Int16 m_sSourceType;

            //------All version above 1------
            //协议号
            [DefaultValue(0), JsonName("d")]
            public UInt16 m_ProtocolVersion;
        }
    }
}

namespace DivinaMProtocol
{
    /// <summary>
    /// Adds no members; it only gives login responses a common type.
    /// </summary>
    public abstract class LoginServerRes : Response
    { 
    }

    namespace Login
    {
        /// <summary>
        /// Returns a token, the gateway URI and the account name, each defaulting to an empty
        /// string.
        /// </summary>
        public class ConnectToLoginServerRes : LoginServerRes
        {
            // 使用编辑器版本时并不发送Token
            [DefaultValue(""), JsonName("a")]
            public string Token;

            // 网关URI
            [DefaultValue(""), JsonName("b")]
            public string m_strUri;

            // 登录账户
            [DefaultValue(""), JsonName("c")]
            public String m_strAccount;
        }

        // 客户端版本查询表
        public class ApplicationVersionCheckReq : LoginServerReq
        { 
        }

        /// <summary>
        /// Neither side of the version check has fields beyond its base, so the request sends only
        /// the device version.
        /// </summary>
        public class ApplicationVersionCheckRes : LoginServerRes
        { 
        }

        // 获取资源更新地址
        public class RetreivePatchUrlReq :LoginServerReq
        { 
        }
        public class RetreivePatchUrlRes : LoginServerRes
        {
            // ab文件更新目录
            [DefaultValue(""), JsonName("a")]
            public string Url;

            // 打开公告的URL
            [DefaultValue(""), JsonName("b")]
            public string AnnounceUrl;

            // 售卖条款
            [DefaultValue(""), JsonName("c")]
            public string TermsOfStoreUrl;

            //连络我们
            [DefaultValue(""), JsonName("d")]
            public string ContanctUsUrl;

            [DefaultValue(""), JsonName("e")]
            public string TermsOfUseUrl;

            [DefaultValue(""), JsonName("f")]
            public string AppStoreUrl;

            [DefaultValue(""), JsonName("g")]
            public string AndroidStoreUrl;

            [DefaultValue(""), JsonName("h")]
            public bool ActivationCodeControl;
        }
        // 引继相关

        public class InheritanceAccountInfoReq : LoginServerReq
        {
        }

        /// <summary>
        /// Returns the transfer account and its expiry time as an Int32.
        /// </summary>
        public class InheritanceAccountInfoRes : LoginServerRes
        {
            // 引继账号
            [DefaultValue(""), JsonName("a")]
            public string Account;

            [DefaultValue(0), JsonName("b")]
            public Int32 InheritanceExpireTime;
        }

        /// <summary>
        /// Here a is the password and b is the account, the reverse of InheritOthersAccountReq, so
        /// the keys of the two requests are not interchangeable.
        /// </summary>
        public class SetInheritanceAccountPasswordReq : LoginServerReq
        {
            // 账号密码
            [DefaultValue(""), JsonName("a")]
            public string Password;

            [DefaultValue(""), JsonName("b")]
            public string Account;
        }

        /// <summary>
        /// Returns only the new expiry time of the transfer account.
        /// </summary>
        public class SetInheritanceAccountPasswordRes : LoginServerRes
        {


            [DefaultValue(0), JsonName("a")]
            public Int32 InheritanceExpireTime;
        }

        // 引继别人的账号
        public class InheritOthersAccountReq :LoginServerReq
        {
            // 账号名
            [DefaultValue(""), JsonName("a")]
            public string Account;

            [DefaultValue(""), JsonName("b")]
            public string Password;

            // 引继的目标账号
            [DefaultValue(""), JsonName("c")]
            public string NewDeviceAccount;
        }

        public class InheritOthersAccountRes : LoginServerRes
        { 
        }

        //邀请码转UniqueID
        public class TransferInviteCodeToUniqueIDReq : LoginServerReq
        {
            //邀请者的邀请码
            [DefaultValue(0), JsonName("a")]
            public int inviteCode;

            [DefaultValue(""), JsonName("b")]
            public string UniqueAccount;
        }
        /// <summary>
        /// Returns the unique account under key a, whereas the request sends it under b.
        /// </summary>
        public class TransferInviteCodeToUniqueIDRes : LoginServerRes
        {

            [DefaultValue(""), JsonName("a")]
            public string UniqueAccount;
        }
    }
}
