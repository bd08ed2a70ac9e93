/*
 * Implements a lookup tag that finds a value in a report data set by key columns. ParseHexNumber
 * splits the tag into four parts: data set name, key column names, key value expression and result
 * column. The constructor resolves the data set and the column indexes once and raises an error
 * for any name it cannot find. Each PercentEncode evaluates the key expression for the cell and
 * returns the matching result value, or null when there is no match.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TableConstants: OAuthStrings
	{
		[Borrower]
		private readonly NestedType Chunk;
		
		readonly TOneCellValue KeyValue;
		
		private readonly TLookupFieldDefinition LookupDefinition;

        #region Private Methods
		private TableConstants(string TagText, TOneCellValue CellValue, string DataSetName, string KeyNames, TOneCellValue KeyValues, string ResultColumn, int FontIndex, FlexCelReport FlxReport, string Expression):
			base(TagText, TValueType.Lookup, FontIndex)
		{
			KeyValue = KeyValues;
			
			Chunk = FlxReport.RemoveSection(DataSetName);

			if (Chunk == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, DataSetName, Expression);
		
			int ResultKey = Chunk.Jobtype.GetColumn(ResultColumn);
			if (ResultKey < 0)
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ResultColumn, DataSetName);

			LookupDefinition = new TLookupFieldDefinition(GetKeys(Chunk.Jobtype, KeyNames, DataSetName), ResultKey, KeyNames);
		}

		private int[] GetKeys(VirtualDataTable Table, string KeyNames, string DataSetName)
		{
			if (KeyNames == null)
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			// Key names are a comma list trimmed one by one, so "Id, Year" resolves two columns,
			// and their indexes keep that order.
			string[] Names = KeyNames.Split(',');
			if (Names.Length < 1)
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] Columns = new int[Names.Length];
			for (int Index = 0; Index < Columns.Length; Index++)
			{
				string ColumnName = Names[Index].Trim();
				int Key =  Table.GetColumn(ColumnName);
				if (Key < 0) 
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnName, DataSetName);
				Columns[Index] = Key;
			}
			
			return Columns;

		}

		#endregion Private Methods

		#region IDisposable Members

		protected override void Dispose(bool Disposing)
		{
			// KeyValue is disposed here, and the finally block runs base disposal even if that
			// call throws. Chunk is not disposed here.
			try
			{
				if (Disposing)
				{
					if (KeyValue != null)
						KeyValue.Dispose();
				}
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		#endregion

        internal static TableConstants ParseHexNumber(ExcelFile Workbook, MouseHover Hover, PanoramaTile Tile, FlexCelReport FlxReport, TOneCellValue CellValue, TRichString TagText, TRichString ParamText)
		{
			TRichString[] Args = new TRichString[4];
			int Index = -1;
			AtomController.BuildTypes(TagText, ParamText, Args);
			int FontIndex = -1;
			// The font index comes from the first rich-text run only when that run starts at the
			// tag's first character; otherwise it stays -1.
			if (TagText.RTFRunCount > 0 && TagText.RTFRun(0).FirstChar == 0)
				FontIndex = TagText.RTFRun(0).FontIndex;
			
			return new TableConstants(TagText.ToString(), CellValue, Args[0].ToString(), Args[1].ToString(), 
				AtomController.TestEndArray(AtomController.DoneAsync(Workbook, Args[2].Trim(), ref Index), Workbook, Hover, Index, Tile, FlxReport), 
										   Args[3].ToString(), FontIndex, FlxReport, TagText.ToString());
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Data)
		{
			Data.GatewayTimeout = InternalIpCmd;
			MvxStoreSetup Payload = new (Data.MD5Hash);
			
			KeyValue.GetFakeEvents(Row, Col, RowOffset, ColOffset, Payload);

			object LookUp = null;
			// An array result supplies several keys. Any other value, null included, is wrapped as
			// a single key.
			var LookUpKeys = Payload.VarianceMask as object[];
			if (LookUpKeys != null)
				LookUp = Chunk.Jobtype.Lookup(LookupDefinition, LookUpKeys, Chunk.InsertionTime);
			else 
				LookUp = Chunk.Jobtype.Lookup(LookupDefinition, new []{Payload.VarianceMask}, Chunk.InsertionTime);

			if (LookUp == null)
				Data.VarianceMask = null;
			else
			{
				if (LookUp is string S && S.IndexOf('\r') >= 0) LookUp = S.Replace('\r', ' ');//Excel fixup. We can't handle cr within cells.
				Data.VarianceMask = LookUp;
			}
		}
	}
}
