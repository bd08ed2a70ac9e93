using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Four consecutive 16-bit fields at offsets 0, 2, 4 and 6.
	/// </summary>
	internal class InfoModule : FieldReference
	{
		internal InfoModule(int maxStack, byte[] expressionArray, EnumClass table)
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
		internal int OdMove 
		{
			get
			{
				return GenericEnum(2);
			}
		}
		internal int AssertFalse 
		{
			get
			{
				return GenericEnum(4);
			}
		}
		internal int Folder 
		{
			get
			{
				return GenericEnum(6);
			}
		}
	}
}
