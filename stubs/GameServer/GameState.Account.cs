// Stand-in for the game server: the account requests (name change, serial code exchange, bug report), answered
// from the in-memory state.
using System.Collections.Generic;
using DivinaMProtocol;
using DivinaMProtocol.Common;

namespace GameServerStandIn
{
	public sealed partial class GameState
	{
		/// <summary>The serial codes the stand-in knows; each player may use each once.</summary>
		private static readonly string[] serialCodes = { "WELCOME2015" };
		private readonly Dictionary<Player, HashSet<string>> usedSerials = new Dictionary<Player, HashSet<string>>();

		/// <summary>The bug reports the players sent, in the order they came.</summary>
		public readonly List<BugReportReq> BugReports = new List<BugReportReq>();

		partial void RegisterAccountHandlers()
		{
			OnPlayer<BugReportReq>((player, req) =>
			{
				BugReports.Add(req);
				return new BugReportRes();
			});
			OnPlayer<ChangeNameReq>((player, req) =>
			{
				var res = new ChangeNameRes { iResultValue = Response_Result.success_ChangeName };
				if (string.IsNullOrWhiteSpace(req.Name))
					res.iResultValue = Response_Result.err_PlayerCreated_InvalidName;
				else if (req.Name == player.Info.Name)
					res.iResultValue = Response_Result.err_TheSameName;
				else
					player.Info.Name = req.Name;
				return res;
			});
			OnPlayer<SerialNumberExchangeReq>((player, req) =>
			{
				HashSet<string> used;
				if (!usedSerials.TryGetValue(player, out used))
					usedSerials[player] = used = new HashSet<string>();
				Response_Result result = Response_Result.success_SerialNumber;
				if (System.Array.IndexOf(serialCodes, req.serialNumber) < 0)
					result = Response_Result.err_SerialNumberNotExist;
				else if (!used.Add(req.serialNumber))
					result = Response_Result.err_SerialNumberAlreadyUsed;
				return new SerialNumberExchangeRes { iResultValue = result };
			});
		}
	}
}
