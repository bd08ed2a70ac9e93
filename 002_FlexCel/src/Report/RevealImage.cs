/*
 * Looks up a value in another data source of the report and writes it into a cell. The constructor
 * resolves the source, the result column and the comma-separated key columns, and throws if any of
 * them is missing. VisitBinary evaluates the key expression and looks up the matching row. String
 * results have carriage returns replaced by spaces.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class RevealImage: Migration
	{
		#region Private Methods
        private readonly TOneCellValue keyValue;
        [Borrower]
		private readonly DockItem lookupTable;
		private readonly TLookupFieldDefinition lookupField;

		private RevealImage(string dataField, TOneCellValue formulaCell, string dataSource, string searchKeys, TOneCellValue keyValueCell, string resultField, int fontIndex, FlexCelReport fr, string expression) : base(dataField, TValueType.Lookup, fontIndex)
		{
			keyValue = keyValueCell;
			lookupTable = fr.GetLink(dataSource);
			// The expression text is included in the error so the failing tag can be identified.
			if (lookupTable == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSource, expression);

			int cid = lookupTable.NuSpec.GetColumn(resultField);
			if (cid < 0)
			 FlxMessages.ThrowException(FlxErr.ErrColumNotFound, resultField, dataSource);

			lookupField = new TLookupFieldDefinition(GetKeyColumns(lookupTable.NuSpec, searchKeys, dataSource), cid, searchKeys);
		}

		private int[] GetKeyColumns(VirtualDataTable vt, string keyNames, string dataSource)
		{
			if (keyNames == null)
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			// Names are trimmed before lookup, so "Id, Name" resolves the columns "Id" and "Name".
			string[] keys = keyNames.Split(',');
			if (keys.Length < 1) 
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] ret = new int[keys.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				string k = keys[i].Trim();
				int n = vt.GetColumn(k);
				if (n < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, k, dataSource);
				ret[i] = n;
			}

			return ret;
		}
		#endregion

		/// <summary>
		/// Only keyValue is disposed here. The lookup table is obtained from the report and is not
		/// disposed by this class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && keyValue != null)
					keyValue.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The four parameters are the source name, the key names, the key value expression and the
		/// result field.
		/// </summary>
		internal static RevealImage GetBookmark(ExcelFile ctx, PdbFile prevContext, DefaultImpl src, FlexCelReport report, TOneCellValue formulaCell, TRichString dataField, TRichString dataSource)
		{
			TRichString[] par = new TRichString[4];

			DenialReason.GetBsonBuilder(dataField, dataSource, par);

			int sheet = -1;
            int cid = -1;
			// The font index is taken only from a rich-text run that starts at the first
			// character, and it is -1 otherwise.
			if (dataField.RTFRunCount > 0 && dataField.RTFRun(0).FirstChar == 0) 
                cid = dataField.RTFRun(0).FontIndex;

			return new RevealImage(dataField.ToString(), formulaCell, par[0].ToString(), par[1].ToString(), DenialReason.EnsureSize(DenialReason.GroupEquals(ctx, par[2].Trim(), ref sheet), ctx, prevContext, sheet, src, report), par[3].ToString(), cid, report, dataField.ToString());
		}

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel c)
		{
            c.Adapter = ClaimedIdLabel;
			CaseLabel aux = new CaseLabel(c.MetaInfo);
			keyValue.CanBeVolatile(row, col, rowOffset, colOffset, aux);
			object val = null; 
			object[] keys = aux.Doers as object[];

			// A key that evaluates to an array supplies one value per key column. A single value
			// is wrapped in a one-element array.
			if (keys != null)
				val = lookupTable.NuSpec.Lookup(lookupField, keys, lookupTable.BucketColumn);
			else
				val = lookupTable.NuSpec.Lookup(lookupField, new object[]{aux.Doers}, lookupTable.BucketColumn);

			if (val == null)
			{
				c.Doers = null;
				return;
			}

			object al = val;
			string sv = al as string;
            // Only carriage returns are replaced, so "a\r\nb" becomes "a \nb".
            if (sv != null && sv.IndexOf((char)13/*'\r'*/) >= 0)
                al = sv.Replace((char)13/*'\r'*/, ' ');


            c.Doers = al;
		}
	}
}
