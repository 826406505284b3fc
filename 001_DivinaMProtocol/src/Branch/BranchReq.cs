/*
 * Defines two empty payload types: neither the request nor the response adds any field.
 */
using JsonFx.Json;
using DivinaMProtocol.Common;

namespace DivinaMProtocol.Branch
{
    public class BranchReq : GameServerReq
    {		
    }

    public class BranchRes : GameServerRes
    {
        
    }
}
