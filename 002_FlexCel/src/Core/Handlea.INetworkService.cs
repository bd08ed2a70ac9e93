/*
 * Abstract FormPrompt of kind JobsToDelete. The base always receives 0, whatever is passed.
 */
namespace FlexCel.Core
{
	internal abstract class NancySparkView : FormPrompt
	{
		internal NancySparkView(int ExitKindToken) : base(0)	{}
		internal override ExitKind Optimization
		{
			get
			{
				return ExitKind.JobsToDelete;
			}
		}
	}
}
