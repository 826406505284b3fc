/*
 * Declares a tutorial operation's done and cancel state with stop and update calls, plus tutorial
 * kinds numbered 1 to 4.
 */
namespace Galnevia.Tutorial
{
	public interface ITutorialOperation
	{
		bool IsDone
		{
			get;
		}

		bool IsCancel
		{
			get;
		}

		void Stop();
		void UpdateState();
	}
	public enum TutorialType
	{
		Flag = 1,
		Level,
		Stage,
		OpenUI
	}
}
