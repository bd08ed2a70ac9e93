using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record holding only a 16-bit field at offset 0.
	/// </summary>
	internal class AttributesBag : FieldReference
	{
		internal AttributesBag(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int IdSheet 
		{
			get
			{
				return GenericEnum(0);
			}
		}
	}
}
