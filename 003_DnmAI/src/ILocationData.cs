/*
 * Location progress state, refreshed from player level and normal and elite progress.
 */
using UnityEngine;

public interface ILocationData
{
	bool IsClear { get; }

	bool IsAvaiable { get;}

	bool IsNew { get; }

	bool IsVisited { get; }

	int LocationID { get; }

	void UpdateState(int playerLevel, int progress, int progressElite);
}
