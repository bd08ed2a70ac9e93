/*
 * Parses a sheet tab record's bytes on construction. The values read at offsets 0 and 2 are stored
 * one higher in JobBlockTime and EsBoth, so a stored 0 becomes 1. Bytes from offset 6 to the end
 * are decoded into TextBlock with compatEncoding, and AddRange always throws an internal error.
 */
using FlexCel.Core;
using System.Text;
using FlexCel.Render;

namespace  FlexCel.XlsAdapter
{
	///<summary>
	///6.7.8 TAB - Sheet Tab
	///This record specifies the sheet tab and gridline preferences for a worksheet.
	///</summary>
	internal class UpdateSettings: GenContext
	{
		#region Variables
		public int JobBlockTime;
		public int EsBoth;

		public string TextBlock;
		#endregion

		#region Constructors

		public UpdateSettings(byte[] data, Encoding compatEncoding)
		{
			JobBlockTime = 1 + FlexCel.Core.HexFixture.ApplyWith(data, 0);
			EsBoth = 1 + FlexCel.Core.HexFixture.ApplyWith(data, 2);
			TextBlock = QueueStats.AcceptVisitor(true, data, 6, data.Length - 6, compatEncoding);
		
		}
		#endregion

		#region Properties
		internal override int Callstack
		{
			get
			{
				return 0x1c;
			}
		}

		#endregion

		internal override byte GetColumn()
		{
			return 0;
		}
		internal override void AddRange(OemSymbol workbook, LogEnabler wbCache, int sheetIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}
}
