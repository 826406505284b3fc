/*
 * Disposable game module fed server sync data plus daily reset hooks.
 */
using System;
using DivinaMProtocol;

public interface IModule : IDisposable
{
	void UpdateSyncData(GameServerRes res);

	void Startup();

	void Initialize();

	void ResetDaily();

	void PassDay();
}
