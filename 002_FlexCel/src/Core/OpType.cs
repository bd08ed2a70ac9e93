/*
 * Abstract ResourceLoader base that always passes zero to the base constructor.
 */
namespace FlexCel.Core
{
	#region Formulas
	internal abstract class OpType: ResourceLoader
	{
		internal OpType(): base(0)
		{
		}
	}
	#endregion
}
