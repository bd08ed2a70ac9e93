/*
 * Adds nothing to WhenStep and only forwards range and unit to the base constructor.
 */
namespace FlexCel.Core
{
	internal class TypePool : WhenStep
	{
		internal TypePool(Hresult range, int unit) : base(range, unit)	{	}
	}
}
