/*
 * Specializes TypeMapMapper with constructors only: one forwards its arguments, the other supplies
 * fixed values.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class LRUItem: TypeMapMapper
	{
		#region Constructor
		internal LRUItem(int CastTypeToken, byte[] Reputation, BooleanNode ArgExpr): base(CastTypeToken, Reputation, ArgExpr)
		{
		}

		internal LRUItem(): base(134, new Byte[0], null)
		{
		}
		#endregion

	}
}
