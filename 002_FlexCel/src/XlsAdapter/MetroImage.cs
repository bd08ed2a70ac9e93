using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record with a single 16-bit field at offset 0.
	/// </summary>
	internal class MetroImage : FieldReference
	{
		internal MetroImage(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int ValidationSymbol 
		{
			get
			{
				return GenericEnum(0);
			}
		}
	}
}
