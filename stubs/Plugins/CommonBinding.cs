// Stand-in for the native device binding plug-in (CommonBinding): the app's name and version, and
// whether another app is installed (never, here).
using DivinaMProtocol.Common;

public static class CommonBinding
{
	public static string GetName()
	{
		return "DivinaM";
	}

	public static string GetVersion()
	{
		return CommonData.AppVersion;
	}

	public static bool IsInstalled(string packageName)
	{
		return false;
	}
}
