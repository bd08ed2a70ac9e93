/*
 * Resolves a dataset field tag into a reader bound to a data source. Disable parses the tag with
 * GetMock and walks the chain of parents with FindParentDataSet. When the dataset is not an
 * enclosing one, it may build a detached source. It then chooses among a captions reader, a row
 * count, row position, full dataset or plain column reader, or an expression field. DumpOptions
 * reads the chosen column of the current row and writes the value and its type into the execution
 * state, and SimpleComment exposes the bound source.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Shapes;
using FlexCel.Pdf;
namespace FlexCel.Report
{
	#region ReportFieldDataSet
	internal class HmacAlgorithms: ResolveOptions 
	{
		#region Private
        [Borrower]
        private readonly Sprite m_DataSet;
		/// <summary>
		/// Column index in the source. Disable uses -1 for row count, -2 for row position and 0 for
		/// full dataset reads, where colPos picks the column.
		/// </summary>
		private readonly int m_DataSetIndex;
		private readonly int colPos;

		private HmacAlgorithms(string fieldName, TOneCellValue columnExpresion, Sprite dataset, int colIndex, int repeat, TValueType type, int colPos)
            : base(fieldName, type, repeat)
        {
            m_DataSet = dataset;
            m_DataSetIndex = colIndex;
			this.colPos = colPos;
		}

		/// <summary>
		/// Searches the direct children of par for a source that has data and whose name matches
		/// case-insensitively. It returns null when par or its child list is null, or when nothing
		/// matches.
		/// </summary>
		internal static Sprite TestCInt64Id(Sprite par, string dataSetName)
		{
			if (par == null || par.ResizeWithGrip == null) return null;

			for (int i = 0; i < par.ResizeWithGrip.IsUnicodeClass; i++)
			{
				Sprite ret = par.ResizeWithGrip[i];
				if (ret != null && ret.HasEvents != null && string.Equals(ret.IndexCount, dataSetName, StringComparison.OrdinalIgnoreCase)) return ret;
			}
			return null;
		}

		/// <summary>
		/// Splits a tag into dataset name, column name and optional parameter expression. Quoted
		/// parts are unwrapped by RemoveDbQuotes, and extraLength counts the quote characters
		/// removed so that the expression can be cut from the original rich text at the right
		/// place. Without a separator it throws unless silent is set; in that case the whole text
		/// is returned as the dataset name.
		/// </summary>
		internal static void GetMock(TRichString richName, out string dataset, out string colName, out TRichString colExpression, bool silent)
		{
			string si = richName.ToString();
            int extraLength = 0;
			int dbSepPos = si.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            
			RemoveDbQuotes(ReportTag.DbSeparator, ref si, ref dbSepPos, ref extraLength);

			if (dbSepPos < 0)
			{
				if (!silent) FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, si);
				dataset = si;
				colName = null;
				colExpression = null;
				return;
			}


			dataset = si.Substring(0, dbSepPos);
			string s = si.Substring(dbSepPos + 1);

			int paramPos = s.IndexOf(ReportTag.ParamDelim);
			RemoveDbQuotes(ReportTag.ParamDelim.ToString(), ref s, ref paramPos, ref extraLength);
            colName = paramPos < 0 ? s : s.Substring(0, paramPos);

			// Offset into richName: removed quotes, then dataset, separator, column and parameter
			// delimiter. With no quotes, dbSepPos 2 and paramPos 3 give 0 + 2 + 1 + 3 + 1 = 7.
			colExpression = paramPos < 0 ? null : richName.Substring(extraLength + dbSepPos + 1 + paramPos + 1);
		}

        /// <summary>
        /// If s starts with the start quote, it strips the quotes. When the end quote is directly
        /// followed by separator, both quotes are removed and sepPos is moved to match the
        /// shortened string. When s instead ends with the end quote, the whole text is unwrapped
        /// and sepPos becomes -1. Either way extraLength grows by both quote lengths.
        /// </summary>
        private static void RemoveDbQuotes(string separator, ref string s, ref int sepPos, ref int extraLength)
        {
            if (s.StartsWith(ReportTag.StrDbStart))
            {
                int endPos = s.IndexOf(ReportTag.StrDbEnd + separator, StringComparison.Ordinal);
                if (endPos > 0)
                {
                    s = s.Remove(endPos, ReportTag.StrDbEnd.Length);
                    s = s.Substring(ReportTag.StrDbStart.Length);
                    // With one-character quotes, endPos 5 gives 5 - 1 - 1 + 1 = 4, which is where
                    // the separator sits once both quotes are gone.
                    sepPos = endPos - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;

                    extraLength = extraLength + (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);

                    return;
                }


                if (s.EndsWith(ReportTag.StrDbEnd))
                {
                    s = s.Substring(ReportTag.StrDbStart.Length, s.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
                    sepPos = -1;

                    extraLength = extraLength + (ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length);
                }

            }
        }
		
        internal static ResolveOptions Disable(ExcelFile xls, CInt32Id sessionId, int margin, TOneCellValue columnExpresion, TRichString fieldName, Sprite activeParent, int repeat, FlexCelReport report, bool cloneIt)
        {
            // A trailing quote is removed before the tag is parsed.
            TRichString be = ExecuteMethod.RemoveEnd(fieldName, ReportTag.StrQuote);

            string fieldNameString = be.ToString();
            string datasetString;
            string colNameString;
            TRichString colExpression;

            GetMock(be, out datasetString, out colNameString, out colExpression, false);

			// Captions for a whole dataset get their own resolver, matched either exactly or as a
			// dotted suffix, and no parent search is done for them.
			if (string.Equals(colNameString, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
			colNameString.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			{
				return new PersonForJson(fieldNameString, columnExpresion, datasetString, repeat, report, colNameString);
			}

            Sprite datarow = FindParentDataSet(activeParent, datasetString);

            // Row count may name a dataset that does not enclose this cell. The code tries the
            // direct children first, then builds a detached source from the report's table and
            // calls RemoveCapacity on the parent's children with it.
            if (string.Equals(colNameString, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                if (datarow == null || datarow.HasEvents == null)
                    datarow = TestCInt64Id(activeParent, datasetString);

                if (datarow == null || datarow.HasEvents == null)
                {
                    ToUnixTime ds = report.BeforeInstall(datasetString, fieldNameString);
                    datarow = new Sprite(ObjectData.GetStaticName(report), ds.HasMoreData(activeParent, report.PoolDisposed, report.ThePackage), activeParent, new TXlsCellRange(1, 1, 1, 1), datasetString, GlowBlendOp.KnownInfo, false, datasetString, false);

					if (activeParent != null)
						activeParent.ResizeWithGrip.RemoveCapacity(datarow);
                }

                return new HmacAlgorithms(fieldNameString, columnExpresion, datarow, -1, repeat, TValueType.DataSet, 0);
            }

            // Outside an enclosing dataset, a fresh source is built only when cloneIt is set;
            // otherwise datarow stays as found and may be null.
            if (datarow == null || datarow.HasEvents == null)
			{
                if (cloneIt)
				{		
					ToUnixTime ds = report.BeforeInstall(datasetString, fieldNameString);
					datarow = new Sprite(ObjectData.GetStaticName(report), ds.HasMoreData(activeParent, report.PoolDisposed, report.ThePackage), activeParent, new TXlsCellRange(1, 1, 1, 1), datasetString, GlowBlendOp.KnownInfo, false, datasetString, false);
					if (activeParent != null)
						activeParent.ResizeWithGrip.RemoveCapacity(datarow);
				}
			}


			bool isRP = string.Equals(colNameString, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool isFD = string.Equals(colNameString, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
				colNameString.EndsWith("." + ReportTag.StrFullDs,  StringComparison.OrdinalIgnoreCase);

			int col = -1;
			if (datarow != null && datarow.HasEvents != null) col = datarow.HasEvents.Nonnegative(colNameString);

			// Unknown columns that are neither row position nor full dataset go to the expression
			// path. Without an expression, the first failing check is reported, in this order:
			// missing dataset, dataset not in range, missing column.
			if (datarow == null || datarow.HasEvents == null || (col < 0 && !isRP && !isFD))
			{
				if (colExpression == null)
				{
					if (datarow == null)
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, datasetString, fieldNameString);

					if (datarow.HasEvents == null)
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, fieldNameString);

					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colNameString, datarow.HasEvents.FindCoffeeShop);
				}

				// The column part carries a parameter expression, so it is compiled against
				// datarow and returned as an expression field.
				return new EventsModule(fieldNameString, columnExpresion, TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, colExpression, ref margin), xls, sessionId, margin, datarow, report), repeat);
			}

			if (isRP)
            {
                return new HmacAlgorithms(fieldNameString, columnExpresion, datarow, -2, repeat, TValueType.DataSet, 0);
            }

			if (isFD)
			{
				// Full dataset reads start at index 0; colPos comes from the column name and, at
				// output, is combined with the state's offset.
				return new HmacAlgorithms(fieldNameString, columnExpresion, datarow, 0, repeat, TValueType.FullDataSet, datarow.HasEvents.ReadNextNoSeek(colNameString));
			}

			//Normal Data Set
			return new HmacAlgorithms(fieldNameString, columnExpresion, datarow, col, repeat, TValueType.DataSet, 0);
        }

		/// <summary>
		/// Walks up through RequestDate from dataSet until a name matches case-insensitively, and
		/// returns null if none does.
		/// </summary>
		private static Sprite FindParentDataSet(Sprite dataSet, string dataSetKey)
		{
            Sprite org = dataSet;
            while (org != null && !string.Equals(org.IndexCount, dataSetKey, StringComparison.OrdinalIgnoreCase))
                org = org.RequestDate;
			
			return org;
		}

		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			int colIndex = this.m_DataSetIndex;
			if (this.m_DataSetIndex >= 0 && AzureAccess == TValueType.FullDataSet || AzureAccess == TValueType.FullDataSetCaptions)
				colIndex = this.m_DataSet.HasEvents.Close1(m_DataSetIndex + state.Ovlops, colPos);

			// Carriage returns in string values become spaces before the value is stored.
			object oo = this.m_DataSet.HasEvents.ReadProperty(colIndex);
            string s = oo as string;
            if(s != null && s.IndexOf('\r') >= 0)
                oo = s.Replace('\r', ' ');

			// Full dataset reads also report the value of Create2 for colPos through
			// RequestFormKey.
			if (AzureAccess == TValueType.FullDataSet)
				state.RequestFormKey = m_DataSet.HasEvents.Create2(colPos);

			state.OnesComplement = oo;
			state.ConstantsID = AzureAccess;

		}

        /// <summary>
        /// Gives callers the source this field reads from.
        /// </summary>
        internal override Sprite SimpleComment()
        {
            return m_DataSet;
        }
	}
	#endregion
}
