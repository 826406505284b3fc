/*
 * Coroutine version check that reports current and latest versions to a callback.
 */
using System;
using System.Collections;

public interface IVersion
{
	string NowVersion { get; }
	string LastestVersion { get; }
	string WebPage { get; }
	string AppName { get; }

	IEnumerator CheckVersion(Action<bool, IVersion> callback);
}
