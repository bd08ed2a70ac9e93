/*
 * Declares a six-member enum valued zero through five by default.
 */
using System.Drawing.Design;


namespace FlexCel.Render
{
	#region Enums
	internal enum NullConstant { MarkMap, Destination, SingleNodeJs, QuerySource, OperatorType, StateBlocked };

	#endregion
}
