/*
 * Defines three int-backed values, explicitly numbered 0, 1 and 2.
 */
namespace FlexCel.Render
{
	 enum Detail:int
	{
		CallerMask = 0,
		Additive = 1,
		MethodMeta = 2,
	}
}
