using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Two 32-bit fields at offsets 0 and 4, then 16-bit fields at 8 through 14.
	/// </summary>
	internal class AbstractParser : FieldReference
	{
		internal AbstractParser(int maxStack, byte[] expressionArray, EnumClass table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal int BackendSchema 
		{
			get
			{
				return (int)TryPeekAnyOf(0);
			}
		}
		internal int WordFixed 
		{
			get
			{
				return (int)TryPeekAnyOf(4);
			}
		}
		internal int SubscriptContext 
		{
			get
			{
				return GenericEnum(8);
			}
		}
		internal int RowStruct 
		{
			get
			{
				return GenericEnum(10);
			}
		}
		internal int DynamicQueue 
		{
			get
			{
				return GenericEnum(12);
			}
		}
		internal int OverlapResult 
		{
			get
			{
				return GenericEnum(14);
			}
		}
		internal bool HelperConnection 
		{
			get
			{
				// Tests bit 0x2 of the low byte of the field at offset 10, not the whole 16-bit
				// value.
				return (StateField[10] & 0x2)  != 0;
			}
		}

		
	}
}
