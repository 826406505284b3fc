/*
 * Adjust settings: the target environment, and log levels numbered from Verbose 1 to Assert 6.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production
	}
	public enum AdjustLogLevel
	{
		Verbose = 1,
		Debug,
		Info,
		Warn,
		Error,
		Assert
	}
}
