/*
 * Abstract node carrying the AssignableExpr that subclasses use to map input values to indexes.
 */
namespace FlexCel.Pdf
{
	#region Class FixedField
	internal abstract class FixedField: AttributedNode
	{
		internal AssignableExpr LogicNot;
	}
	#endregion
}
