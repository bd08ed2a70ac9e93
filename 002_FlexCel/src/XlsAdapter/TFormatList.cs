using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The number formats of a workbook (the FORMAT records of an xls file, the numFmts of an xlsx file), by their format
	/// id. Ids below <see cref="FirstCustomFormat"/> are the built-in formats, which a file only stores when it changes
	/// one; formats added to the workbook take the next free id from <see cref="FirstCustomFormat"/> on.
	/// </summary>
	internal class TFormatList
	{
		#region Built-in formats
		/// <summary>
		/// The first id of the formats that a workbook defines itself.
		/// </summary>
		internal const int FirstCustomFormat = 164;

		/// <summary>
		/// The highest format id a file can hold.
		/// </summary>
		internal const int MaxFormatId = 382;

		/// <summary>
		/// The built-in number formats, by id; ids that are not used are null.
		/// </summary>
		private static readonly string[] BuiltInFormats = CreateBuiltInFormats();

		private static string[] CreateBuiltInFormats()
		{
			string[] result = new string[50];
			result[0] = "General";
			result[1] = "0";
			result[2] = "0.00";
			result[3] = "#,##0";
			result[4] = "#,##0.00";
			result[5] = "\"$\"#,##0_);\\(\"$\"#,##0\\)";
			result[6] = "\"$\"#,##0_);[Red]\\(\"$\"#,##0\\)";
			result[7] = "\"$\"#,##0.00_);\\(\"$\"#,##0.00\\)";
			result[8] = "\"$\"#,##0.00_);[Red]\\(\"$\"#,##0.00\\)";
			result[9] = "0%";
			result[10] = "0.00%";
			result[11] = "0.00E+00";
			result[12] = "# ?/?";
			result[13] = "# ??/??";
			result[15] = "d-mmm-yy";
			result[16] = "d-mmm";
			result[17] = "mmm-yy";
			result[18] = "h:mm AM/PM";
			result[19] = "h:mm:ss AM/PM";
			result[20] = "h:mm";
			result[21] = "h:mm:ss";
			result[37] = "#,##0_);\\(#,##0\\)";
			result[38] = "#,##0_);[Red]\\(#,##0\\)";
			result[39] = "#,##0.00_);\\(#,##0.00\\)";
			result[40] = "#,##0.00_);[Red]\\(#,##0.00\\)";
			result[41] = "_(* #,##0_);_(* \\(#,##0\\);_(* \"-\"_);_(@_)";
			result[42] = "_(\"$\"* #,##0_);_(\"$\"* \\(#,##0\\);_(\"$\"* \"-\"_);_(@_)";
			result[43] = "_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)";
			result[44] = "_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)";
			result[45] = "mm:ss";
			result[46] = "[h]:mm:ss";
			result[47] = "mm:ss.0";
			result[48] = "##0.0E+0";
			result[49] = "@";
			return result;
		}

		/// <summary>
		/// The built-in format with an id; an empty string for an id that has none. Unless changed with AddText, the short
		/// date (14) and date with time (22) follow the thread's culture, as Excel's defaults do.
		/// </summary>
		internal static string Reformat(int formatIndex)
		{
			if (formatIndex < 0 || formatIndex >= BuiltInFormats.Length) return string.Empty;
			string format = BuiltInFormats[formatIndex];
			if (format == null && formatIndex == 14) return TFlxNumberFormat.RegionalDateString;
			if (format == null && formatIndex == 22) return TFlxNumberFormat.RegionalDateTimeString;
			return format ?? string.Empty;
		}

		/// <summary>
		/// The built-in format with an id, as Reformat gives it: the name the formats of conditional formats are saved by.
		/// </summary>
		internal static string InjectIntoCss(int formatIndex)
		{
			return Reformat(formatIndex);
		}

		/// <summary>
		/// Changes the built-in format with an id, for every workbook.
		/// </summary>
		internal static void AddText(int formatIndex, string format)
		{
			if (formatIndex < 0 || formatIndex >= BuiltInFormats.Length) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);
			lock (BuiltInFormats)
			{
				BuiltInFormats[formatIndex] = format;
			}
		}

		/// <summary>
		/// The id of the built-in format with this text, or -1.
		/// </summary>
		private static int BuiltInIndex(string format)
		{
			for (int i = 0; i < BuiltInFormats.Length; i++)
			{
				string builtIn = Reformat(i);
				if (builtIn.Length > 0 && string.Equals(builtIn, format, StringComparison.OrdinalIgnoreCase)) return i;
			}
			return -1;
		}
		#endregion

		#region Variables
		/// <summary>
		/// The format records of the workbook, by id; null where the workbook has no record.
		/// </summary>
		private readonly List<TNumberFormatRecord> FList = new List<TNumberFormatRecord>();
		#endregion

		#region List
		/// <summary>
		/// Number of ids the list holds, used and not: one more than the highest id with a record.
		/// </summary>
		internal int Items
		{
			get { return FList.Count; }
		}

		/// <summary>
		/// The format record with an id, or null.
		/// </summary>
		internal TNumberFormatRecord this[int formatId]
		{
			get
			{
				if (formatId < 0 || formatId >= FList.Count) return null;
				return FList[formatId];
			}
		}

		/// <summary>
		/// True when the workbook has no format records of its own: every format it uses is a built-in one.
		/// </summary>
		internal bool KnownFormats
		{
			get
			{
				for (int i = 0; i < FList.Count; i++)
				{
					if (FList[i] != null) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Adds a format record read from a file; a record with the id of another replaces it.
		/// </summary>
		internal void RunInThread(TNumberFormatRecord format)
		{
			int id = format.FormatId;
			while (FList.Count <= id) FList.Add(null);
			FList[id] = format;
		}
		#endregion

		#region Format strings
		/// <summary>
		/// The text of the format with an id: the record of the workbook when it has one, else the built-in format.
		/// </summary>
		internal string CreateComment(int formatId)
		{
			TNumberFormatRecord record = this[formatId];
			if (record != null && record.Token != null) return record.Token;
			return Reformat(formatId);
		}

		/// <summary>
		/// The id of the format with this text, or -1 when neither the workbook nor the built-in formats have it.
		/// </summary>
		internal int OnPreRender(string format)
		{
			if (string.IsNullOrEmpty(format)) return 0;
			for (int i = 0; i < FList.Count; i++)
			{
				if (FList[i] != null && string.Equals(FList[i].Token, format, StringComparison.Ordinal)) return i;
			}
			return BuiltInIndex(format);
		}

		/// <summary>
		/// The id of the format with this text; a text that no format has is added to the workbook with a new id.
		/// </summary>
		internal int TimeDecode(string format)
		{
			int id = OnPreRender(format);
			if (id >= 0) return id;

			id = Math.Max(FirstCustomFormat, FList.Count);
			if (id > MaxFormatId)
			{
				// Ids left free by deleted records are used again before the list runs out.
				id = -1;
				for (int i = FirstCustomFormat; i < FList.Count; i++)
				{
					if (FList[i] == null) { id = i; break; }
				}
				if (id < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);
			}

			RunInThread(new TNumberFormatRecord(format, id, false, string.Empty));
			return id;
		}
		#endregion
	}
}
