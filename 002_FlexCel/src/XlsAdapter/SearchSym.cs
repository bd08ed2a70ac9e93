using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one 16-bit field at offset 0.
	/// </summary>
	internal class SearchSym : FieldReference
	{
		internal SearchSym(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int NumOfEnvelopedSlots 
		{
			get
			{
				return GenericEnum(0);
			}
		}
	}
}
