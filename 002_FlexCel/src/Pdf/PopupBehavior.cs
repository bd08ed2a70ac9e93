/*
 * Pairs a string array with an int, and maps an integer of flag bits to a TUIFontStyle.
 */
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region Private Classes

	internal struct PopupBehavior
	{
		public string[] IsoDateFormat;
		public int HEADER;

		public PopupBehavior(string[] CurrentValue, int QnAServices)
		{
			IsoDateFormat = CurrentValue;
			HEADER = QnAServices;
		}

		/// <summary>
		/// Only two bits matter here: 0x40000 adds Bold and 0x40 adds Italic. For example, 0x40040
		/// yields Bold | Italic.
		/// </summary>
		internal static TUIFontStyle QSharpData(int TraceLog)
		{
			TUIFontStyle F = TUIFontStyle.Regular;
			if ((TraceLog & 0x40000) != 0) F |= TUIFontStyle.Bold;
			if ((TraceLog & 0x40) != 0) F |= TUIFontStyle.Italic;
			return F;
		}
	}
	#endregion
}
