/*
 * Response to a serial-number redemption that adds no fields to GameServerRes.
 */
using DivinaMProtocol.Common;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    public class SerialNumberExchangeRes : GameServerRes
    {
    }
}
