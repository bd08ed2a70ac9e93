using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// An xml element of an xlsx file that is not read into the model, kept as it was read so it
	/// can be written back unchanged when the file is saved as xlsx. It has no xls form: it writes
	/// nothing to an xls stream and takes no space there.
	/// </summary>
	internal class TKeptXmlElement : TBaseRecord
	{
		#region Variables
		/// <summary>
		/// The "uri" attribute of the element (set on ext elements), or null.
		/// </summary>
		private readonly string Uri;

		/// <summary>
		/// The whole element, with its start and end tags.
		/// </summary>
		private string OuterXml;
		#endregion

		#region Constructors
		/// <summary>
		/// Reads the element the reader is on, and moves the reader past it. A null reader (an element that a
		/// subclass builds and writes itself) keeps nothing.
		/// </summary>
		internal TKeptXmlElement(TOpenXmlReader reader)
		{
			if (reader == null) return;
			Uri = reader.GetAttribute("uri");
			OuterXml = reader.XmlAndJson();
		}
		#endregion

		#region Xlsx
		/// <summary>
		/// Key by which a writer picks the stored elements it writes; for an ext element, its uri.
		/// </summary>
		internal virtual string GetRecipients()
		{
			return Uri;
		}

		/// <summary>
		/// Element the stored xml must be written inside. The default value (no element) writes the
		/// stored xml where the writer is.
		/// </summary>
		internal virtual SourceWithList TestInnerEnum()
		{
			return new SourceWithList();
		}

		/// <summary>
		/// For a filterColumn element of an autofilter, after deleted columns went (inserted ones came, when negative)
		/// at column at of the filter range: its colId (0-based in the range) follows its column. False when its own
		/// column was deleted, so the criteria go too. Other elements, and columns before at, stay.
		/// </summary>
		internal bool ShiftFilterColumn(int at, int deleted)
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(OuterXml ?? string.Empty, "^<(?:\\w+:)?filterColumn\\b[^>]*?\\bcolId=\"(\\d+)\"");
			if (!m.Success) return true;
			int col = int.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			if (col < at) return true;
			if (col < at + deleted) return false;
			OuterXml = OuterXml.Substring(0, m.Groups[1].Index) + (col - deleted).ToString(System.Globalization.CultureInfo.InvariantCulture) + OuterXml.Substring(m.Groups[1].Index + m.Groups[1].Length);
			return true;
		}

		/// <summary>
		/// Writes the stored element back.
		/// </summary>
		internal void SaveSettings(TOpenXmlWriter writer)
		{
			writer.ParseString(OuterXml);
		}
		#endregion

		#region Xls
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			// Both fields are immutable strings, so a shallow copy shares nothing that can change.
			return (TBaseRecord)MemberwiseClone();
		}

		/// <summary>
		/// An xlsx element is not saved in an xls file.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter v, TSaveData data, int id)
		{
		}

		internal override int TotalStreamSize()
		{
			return 0;
		}

		internal override int TotalDataSize()
		{
			return 0;
		}

		internal override int RecordId
		{
			get { return 0; }
		}
		#endregion
	}
}
