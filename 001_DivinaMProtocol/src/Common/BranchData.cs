/*
 * Defines a serializable record with an Int32 branch id and a progress string, written under JSON
 * keys "a" and "b".
 */
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
	[Serializable]
    public class BranchData
    {
        [JsonName("a")]
        [DefaultValue(0)]
        public Int32 m_BranchID;					    //哪種分支項目
        [JsonName("b")]
        [DefaultValue(0)]
        public String m_Progress;					    //進度記錄
    }
}
