using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region System Independant
#if (WPF || MONOMAC)

	internal

		
#else
	 internal 
#endif
	class QueryBlock : 
		SourceFoo
	{
		internal QueryBlock(int IsDefType, byte[] ByExpressions, BindingInit IsOpen): base(IsDefType, ByExpressions, IsOpen)
		{
		}

		#region Public Properties
		internal bool CurrentChar
		{
			get
			{
                return GrfStateBits.Length > (16 - 4) && (GrfStateBits[16 - 4] & 0x01) != 0;
			}
		}

		internal bool CommandNames
		{
			get
			{
                return GrfStateBits.Length > (16 - 4) && (GrfStateBits[16 - 4] & 0x02) != 0;
			}
		}

		internal bool ResetPalette
		{
			get
			{
                return GrfStateBits.Length > (16 - 4) && (GrfStateBits[16 - 4] & 0x04) != 0;
			}
		}

		internal bool DefaultCreator
		{
			get
			{
                return GrfStateBits.Length > (16 - 4) && (GrfStateBits[16 - 4] & 0x08) != 0;
			}
		}

		internal bool IsStartTag
		{
			get
			{
                return GrfStateBits.Length > (16 - 4) && (GrfStateBits[16 - 4] & 0x10) != 0;
			}
		}

		internal string StreetNumber
		{
			get
			{
                if (GrfStateBits.Length <= 16) return null;
				string OutputString;
				long StrLen;

                DoubleClass.CountOfOneItem(true, GrfStateBits, 16 - 2, false, 0, out OutputString, out StrLen);

				return OutputString;
			}
		}
		#endregion
	}
	#endregion
}
