/*
 * Namespace for scenario chapter constants; CHAPTER_END marks the end.
 */
namespace Divina.Common
{
	public enum SCENARIO_CHAPTER
	{
		CHAPTER_END=200,
	}
}
