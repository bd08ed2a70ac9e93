/*
 * A list of unsigned 32-bit integers, optionally created with an initial capacity.
 */
namespace FlexCel.Core
{
	internal class InstanceOfExpr: System.Collections.Generic.List<uint>
	{
		internal InstanceOfExpr(): base(){}
		internal InstanceOfExpr(int LastResult): base(LastResult){}
	}
}
