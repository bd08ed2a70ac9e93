using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class TSheet
	{
		#region Records kept as read
		/// <summary>
		/// Records of the sheet that are kept as they are and written back after it; a sheet of kind
		/// Other (ModuleReader) keeps all its records here.
		/// </summary>
		internal readonly TRecordList PixClose = new TRecordList();
		internal readonly TRecordList Adaptor = new TRecordList();
		internal readonly TRecordList Watch = new TRecordList();
		internal readonly TRecordList Behavior = new TRecordList();
		internal readonly TRecordList Navigation = new TRecordList();
		internal readonly TRecordList Qubitization = new TRecordList();
		/// <summary>The pivot table views of the sheet, kept as read (SXVIEW and the records of each view).</summary>
		internal readonly KeptRecordBlock BannerArt = new KeptRecordBlock();
		/// <summary>The scenarios of the sheet, kept as read (SCENMAN and the SCENARIO records).</summary>
		internal readonly KeptRecordBlock GroupWatermark = new KeptRecordBlock();
		/// <summary>The query tables of the sheet, kept as read (QSI and the records of each table).</summary>
		internal readonly KeptRecordBlock Lpart = new KeptRecordBlock();
		/// <summary>The data consolidation of the sheet, kept as read (DCON, DCONREF and DCONNAME).</summary>
		internal readonly KeptRecordBlock OutAccess = new KeptRecordBlock();
		/// <summary>The custom views of the sheet, as the xls record target reads them.</summary>
		internal FavoriteSite SubtractRole = new FavoriteSite();
		internal CorSymVarFlag PreIncrement;
		internal InvalidLogger CommitAck;
		internal TClientData Graph;
		#endregion

		#region Load
		/// <summary>
		/// The id of the record that closes a sheet (EOF).
		/// </summary>
		private const int EndOfSheetRecordId = 0x000A;

		/// <summary>
		/// Reads the records of the sheet that follow its begin record, up to and including the end
		/// record. Each record goes to a <see cref="TargetRuntime"/> on this sheet, its cells and
		/// the workbook, and the end record is stored on the sheet (the loader's flag is false, as
		/// for every sheet; the global section passes true). The record target the loader had
		/// before is given back when the sheet is read. Then the sheet gets the records it did not
		/// read, and keeps the begin record read, so it is written back with it.
		/// </summary>
		internal override void ShowErrorBox(TRecordLoader loader, TBofRecord source)
		{
			IBiffRecordTarget outerTarget = loader.ConstantField;
			TargetRuntime target = new TargetRuntime(this, FindContact, OpenId11, loader, null);
			loader.ConstantField = target;

			OptionsRoute route = new OptionsRoute();
			int recordId;
			do
			{
				recordId = loader.Digest.RecordId;
				loader.EndRemoval(route, false);
			} while (recordId != EndOfSheetRecordId);
			target.GetWikiByName(); // the rules of the conditional formats read go to their ranges

			loader.ConstantField = outerTarget;

			// Each note read (NOTE record) finds the drawing object that holds its text box by the object id it names.
			PARAMS.CheckField(NonceLock, this, true, OpenId11.pe38d76f54333440bb7753f62507f6608);
			MatchFor();
			apiType = source;
		}
		#endregion
	}
}
