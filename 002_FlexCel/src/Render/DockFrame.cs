/*
 * Three members, 0 to 2; SetHandler.TestInnerEnum takes one as ScheduledAt.
 */
namespace FlexCel.Render
{
	internal enum DockFrame
	{
		Files,
		Overrides,
		VboxOutputSpin,
	}
}
