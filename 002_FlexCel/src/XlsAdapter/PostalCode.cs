/*
 * JProperty subclass that only forwards its three constructor arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class PostalCode: JProperty
	{
		#region Constructors
		internal PostalCode(int CorFunction, byte[] IsNestedFamily, SQLiteCommand StrokeShape): base(CorFunction, IsNestedFamily, StrokeShape) {}
		#endregion
	}
}
