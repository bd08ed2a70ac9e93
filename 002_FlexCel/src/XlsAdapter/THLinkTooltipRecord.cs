using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The HLINKTOOLTIP record (2048) that follows a hyperlink (THyperlinkRecord.CatchExprs): the record id
	/// again (2 bytes), the cell range of the link (first row, last row, first column, last column,
	/// 16 bits each) and the tooltip as UTF-16 text that ends with a 0 character. The hyperlink sets
	/// the range to its own before the record is written.
	/// </summary>
	internal class THLinkTooltipRecord : TXlsRecord
	{
		#region Layout
		private const int RecordId = 2048;
		private const int TextPos = 10;
		#endregion

		#region Constructors
		private THLinkTooltipRecord(int id, byte[] data) : base(id, data, null)
		{
		}

		/// <summary>
		/// The record as read from a file.
		/// </summary>
		internal static THLinkTooltipRecord RemovePaging(int id, byte[] data)
		{
			if (data == null || data.Length < TextPos) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			return new THLinkTooltipRecord(id, data);
		}

		/// <summary>
		/// A new tooltip with the given text; the range is set by the hyperlink when it is saved.
		/// </summary>
		internal static THLinkTooltipRecord RedPng(string tooltip)
		{
			THLinkTooltipRecord Result = new THLinkTooltipRecord(RecordId, new byte[TextPos]);
			Result.IsTable(0, RecordId);
			Result.kf7bb636e5ded44a682a14a01914cc612 = tooltip;
			return Result;
		}
		#endregion

		#region Range
		/// <summary>
		/// First row of the link.
		/// </summary>
		internal int ClickPoint
		{
			get { return GenericEnum(2); }
			set { IsTable(2, value); }
		}

		/// <summary>
		/// Last row of the link.
		/// </summary>
		internal int CallFilters
		{
			get { return GenericEnum(4); }
			set { IsTable(4, value); }
		}

		/// <summary>
		/// First column of the link.
		/// </summary>
		internal int ActualPos
		{
			get { return GenericEnum(6); }
			set { IsTable(6, value); }
		}

		/// <summary>
		/// Last column of the link.
		/// </summary>
		internal int StringField
		{
			get { return GenericEnum(8); }
			set { IsTable(8, value); }
		}
		#endregion

		#region Text
		/// <summary>
		/// The tooltip text. Reading stops at the first 0 character or at the end of the data;
		/// setting it rewrites the text and its closing 0 character after the range.
		/// </summary>
		internal string kf7bb636e5ded44a682a14a01914cc612
		{
			get
			{
				int end = TextPos;
				while (end + 1 < RecordData.Length && (RecordData[end] != 0 || RecordData[end + 1] != 0)) end += 2;
				return Encoding.Unicode.GetString(RecordData, TextPos, end - TextPos);
			}
			set
			{
				byte[] text = Encoding.Unicode.GetBytes(value ?? string.Empty);
				byte[] data = new byte[TextPos + text.Length + 2];
				Array.Copy(RecordData, 0, data, 0, TextPos);
				Array.Copy(text, 0, data, TextPos, text.Length);
				RecordData = data;
			}
		}
		#endregion
	}
}
