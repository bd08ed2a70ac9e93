using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Four single-byte fields, a 32-bit field at 4 and a 16-bit field at offset 28.
	/// </summary>
	internal class MapExpr : FieldReference
	{
		internal MapExpr(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal byte ValSize 
		{
			get
			{
				return StateField[0];
			}
		}
		internal byte ExtSize 
		{
			get
			{
				return StateField[1];
			}
		}
		internal byte KeySize 
		{
			get
			{
				return StateField[2];
			}
		}
		internal byte EqExpr 
		{
			get
			{
				return StateField[3];
			}
		}
		internal long CompatibilityAssign 
		{
			get
			{
				return TryPeekAnyOf(4);
			}
		}
		internal int IdSheet 
		{
			get
			{
				return GenericEnum(28);
			}
		}
	}
}
