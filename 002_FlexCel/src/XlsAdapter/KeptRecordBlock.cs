using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A block of records of a sheet that the workbook keeps as it read them from an xls file and
	/// writes back in its place: an optional header record and the records that follow it. The sheet
	/// keeps four of them, each named by the record target as it fills it: its pivot table views
	/// (<see cref="RepoPublic"/>), its scenarios (the scenario manager record <see cref="InvalidGrant"/>
	/// and the scenarios <see cref="Nearest"/>), its query tables (<see cref="TypeIdentity"/>) and its
	/// data consolidation (the DCON record <see cref="HmacSha1"/> and its references
	/// <see cref="ReadDeferred"/>).
	/// </summary>
	internal sealed class KeptRecordBlock
	{
		#region Variables
		/// <summary>The record that opens the block, or null when it has none.</summary>
		internal TBaseRecord Header;

		/// <summary>The records of the block, in the order they were read.</summary>
		internal readonly TRecordList Records = new TRecordList();
		#endregion

		#region Names the record target uses
		/// <summary>The scenario manager record of the scenarios block (<see cref="Header"/>).</summary>
		internal TBaseRecord InvalidGrant { get { return Header; } set { Header = value; } }

		/// <summary>The DCON record of the data consolidation block (<see cref="Header"/>).</summary>
		internal TBaseRecord HmacSha1 { get { return Header; } set { Header = value; } }

		/// <summary>The records of the pivot table views (<see cref="Records"/>).</summary>
		internal TRecordList RepoPublic => Records;

		/// <summary>The scenario records (<see cref="Records"/>).</summary>
		internal TRecordList Nearest => Records;

		/// <summary>The query table records (<see cref="Records"/>).</summary>
		internal TRecordList TypeIdentity => Records;

		/// <summary>The references and names of the data consolidation (<see cref="Records"/>).</summary>
		internal TRecordList ReadDeferred => Records;
		#endregion

		#region Save
		/// <summary>
		/// True when the block holds no record.
		/// </summary>
		internal bool IsEmpty
		{
			get { return Header == null && Records.Count == 0; }
		}

		/// <summary>
		/// Writes the header record, then the records of the block.
		/// </summary>
		internal void WriteTo(IXlsStreamWriter writer, TSaveData data)
		{
			if (Header != null) Header.SaveToStream(writer, data, 0);
			Records.SimpleType(writer, data, 0);
		}

		/// <summary>
		/// The size of what <see cref="WriteTo"/> writes.
		/// </summary>
		internal long DataSize
		{
			get { return (Header == null ? 0 : Header.TotalStreamSize()) + Records.DataSize; }
		}
		#endregion

		#region Copy
		/// <summary>
		/// A copy of the block for the sheet a copy context makes, each record copied for it.
		/// </summary>
		internal KeptRecordBlock Clone(TCopyContext context)
		{
			KeptRecordBlock result = new KeptRecordBlock();
			result.Header = TBaseRecord.CopyOrNull(Header, context);
			result.Records.TestWithin(Records, context);
			return result;
		}
		#endregion
	}
}
