/*
 * Three exclusive choices numbered 0 to 2; MissCount is the default.
 */
namespace FlexCel.Render
{
	internal enum BehaviorSpec
	{
		MissCount,
		CorPublish,
		GroupLocked
	}
}
