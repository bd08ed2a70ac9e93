/*
 * Turns a data set column tag into a report value. OddModTwoPow and UpdateMany split the tag into
 * data set, column and optional aggregate text, allowing marked names that contain the separator.
 * IsCoreTable then chooses, in order: a captions value, a row count, a range expression, the row
 * position, the full data set or a plain column. AppendLabel reads the value from the data set for
 * the current record.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Collections.Generic;
#endregion

namespace FlexCel.Report
{
	internal class PrivateSetter: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation

		/// <summary>
		/// Holds the column index, or -1 for a row count, -2 for the row position or 0 for the full
		/// data set.
		/// </summary>
		private readonly int ExactArity;
		private readonly Charge Description;

		private PrivateSetter(string OptionValue /*not null*/, TOneCellValue ReportTitle, Charge Report, int ColumN, int ContinueToken, TValueType type): base(OptionValue, type, ContinueToken)
		{
			Description = Report;
			ExactArity = ColumN;
		}

		/// <summary>
		/// Searches only the data sets registered in src.BadExtension and skips those with no
		/// ControlName. It returns the first case-insensitive name match, or null.
		/// </summary>
		internal static Charge TestTake(Charge src, string dataSetName)
		{
			if (src != null && src.BadExtension != null)
			{
				int i = 0; 
				for (; i < src.BadExtension.TabCount; i++)
				{
					Charge rDataSet = src.BadExtension[i];
					if (rDataSet != null && rDataSet.ControlName != null)
					{
						if (string.Equals(rDataSet.OpenIdChannel,dataSetName, StringComparison.CurrentCultureIgnoreCase))
						{
							return rDataSet;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Splits the text at the first ReportTag.DbSeparator into a data set name and the rest.
		/// The rest is split at ReportTag.ParamDelim into a column name and aggregate text. The
		/// aggregate text is cut from the original sDataSet, and RecFromKey counts the mark
		/// characters removed so that the offset still fits.
		/// </summary>
		internal static void OddModTwoPow(TRichString sDataSet, out string Column_dsName, out string Column_colName, out TRichString Column_Aggregate, bool allowNoDataSets)
		{
			string s = sDataSet.ToString();
			int RecFromKey = 0;
			int dot = s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			UpdateMany(ReportTag.DbSeparator, ref s, ref dot, ref RecFromKey);
			if (dot < 0)
			{
				if (!allowNoDataSets) 
					FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, s);
				else
				{
					Column_dsName = s;
					Column_colName = null;
					Column_Aggregate = null;
					return;
				}
			}
			Column_dsName = s.Substring(0, dot);
			string rest = s.Substring(dot + 1);
			int p = rest.IndexOf(ReportTag.ParamDelim);
			UpdateMany(ReportTag.ParamDelim.ToString(), ref rest, ref p, ref RecFromKey);

			Column_colName = p < 0 ? rest : rest.Substring(0, p);
			Column_Aggregate = p < 0 ? null : sDataSet.Substring(RecFromKey + dot + 1 + p + 1);
		}

		/// <summary>
		/// For one-character marks S and E and separator D, "SabcEDcol" gives e = 4 and becomes
		/// "abcDcol". count1 = 4 - 1 - 1 + 1 = 3, which is where D now sits, and RecFromKey grows
		/// by 2. A text that is wholly marked loses both marks and has no separator (count1 = -1).
		/// </summary>
		private static void UpdateMany(string dline, ref string ColumMeasurement, ref int count1, ref int RecFromKey)
		{
			if (ColumMeasurement.StartsWith(ReportTag.StrDbStart))
			{
				int e = ColumMeasurement.IndexOf(ReportTag.StrDbEnd + dline);
				if (e > 0)
				{
					ColumMeasurement = ColumMeasurement.Remove(e, ReportTag.StrDbEnd.Length);
					ColumMeasurement = ColumMeasurement.Substring(ReportTag.StrDbStart.Length);
					count1 = e - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
					RecFromKey += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
				}
				else
				{
					if (ColumMeasurement.EndsWith(ReportTag.StrDbEnd))
					{
						ColumMeasurement = ColumMeasurement.Substring(ReportTag.StrDbStart.Length, ColumMeasurement.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
						count1 = -1;
						RecFromKey += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
					}
				}
			}
		}
		/// <summary>
		/// The captions check comes before any data set lookup, so it works without a data set. A
		/// row count falls back to TestTake and then to a new one-cell data set built by the
		/// report. Other columns create that data set only when MoreComplete is set.
		/// </summary>
		internal static EnumSerializer IsCoreTable(ExcelFile XLs, MetroImage TimerFile, int Count, TOneCellValue PanoramaRange /*not null*/, TRichString ColHeading /*not null*/, Charge PublishComplete /*not null*/, int ContinueToken, FlexCelReport OnDeserialized, bool MoreComplete)
		{
			TRichString fx = HttpResponse.BoolValueConst(ColHeading, ReportTag.StrQuote);
			string s = fx.ToString();

			string Column_dsName;
			string Column_colName;
			TRichString Column_Aggregate;
			OddModTwoPow(fx, out Column_dsName, out Column_colName, out Column_Aggregate, false);

			if (string.Equals(Column_colName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			{
				return new PropertyMethod(s, PanoramaRange, Column_dsName, ContinueToken, OnDeserialized);
			}

			Charge rDataSet = WithHeaders(PublishComplete, Column_dsName);

			if (string.Equals(Column_colName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
			{
				#region ROWCOUNT

				if (rDataSet == null || rDataSet.ControlName == null)
				{
					rDataSet = TestTake(PublishComplete, Column_dsName);
				}
				if (rDataSet == null || rDataSet.ControlName == null)
				{
					ResultHelper jr = OnDeserialized.RemoveBuffer2(Column_dsName, s);
					rDataSet = new Charge(UpdateResult.GetShortType(OnDeserialized), jr.RenderString(PublishComplete, OnDeserialized.Referenced, OnDeserialized.IsAbstract), PublishComplete, new TXlsCellRange(1, 1, 1, 1), Column_dsName, FragmentEffect.Lightness, false, Column_dsName, false);
					PublishComplete.BadExtension.ScrollToLine(rDataSet);
				}

				return new PrivateSetter(s, PanoramaRange, rDataSet, -1, ContinueToken, TValueType.DataSet);
				#endregion
			}

			if (rDataSet == null || rDataSet.ControlName == null)
			{
				if (MoreComplete)
				{
					ResultHelper jr = OnDeserialized.RemoveBuffer2(Column_dsName, s);
					rDataSet = new Charge(UpdateResult.GetShortType(OnDeserialized), jr.RenderString(PublishComplete, OnDeserialized.Referenced, OnDeserialized.IsAbstract), PublishComplete, new TXlsCellRange(1, 1, 1, 1), Column_dsName, FragmentEffect.Lightness, false, Column_dsName, false);
					if (PublishComplete != null) PublishComplete.BadExtension.ScrollToLine(rDataSet);
				}
			}

			bool rownum = string.Equals(Column_colName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
			bool fulldataset = string.Equals(Column_colName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);
			int rc = -1;

			if (rDataSet != null && rDataSet.ControlName != null)
				rc = rDataSet.ControlName.ReadXmlDoc(Column_colName);
			// When the data set is missing or the column name is unknown, the tag is treated as a
			// range expression. This needs aggregate text; otherwise it raises whichever error
			// fits first: no data set, data set not in a range, or column not found.
			if (rDataSet == null || rDataSet.ControlName == null || (rc < 0 && !rownum && !fulldataset))
			{
				//this is a range expression.
				if (Column_Aggregate == null)
				{
					if (rDataSet == null)
					{
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Column_dsName, s);
					}
					if (rDataSet.ControlName == null)
					{
						FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, s);
					}
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Column_colName, rDataSet.ControlName.CommitCalled);
				}

				var res = PanoramaGroup.TransformToCss(XLs, Column_Aggregate, ref Count);
				TOneCellValue fx2 = PanoramaGroup.StringifyHtml(res, XLs, TimerFile, Count, rDataSet, OnDeserialized);
				return new MvxApplicable(s, PanoramaRange, fx2, ContinueToken);
			}

			if (rownum)
			{
				return new PrivateSetter(s, PanoramaRange, rDataSet, -2, ContinueToken, TValueType.DataSet);
			}
			if (fulldataset)
			{
				return new PrivateSetter(s, PanoramaRange, rDataSet, 0, ContinueToken, TValueType.FullDataSet);
			}
			return new PrivateSetter(s, PanoramaRange, rDataSet, rc, ContinueToken, TValueType.DataSet);
		}

		/// <summary>
		/// Walks the Exceptions chain from ds and returns the first data set whose name matches
		/// case-insensitively, or null.
		/// </summary>
		private static Charge WithHeaders(Charge ds, string dataSetName)
		{
			Charge rDataSet = ds;
			while (rDataSet != null && !string.Equals(rDataSet.OpenIdChannel, dataSetName, StringComparison.CurrentCultureIgnoreCase)) rDataSet = rDataSet.Exceptions;
			return rDataSet;
		}

		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			int sheetRow = ExactArity;
			// For a full data set with a valid index, or for captions, the index is offset by
			// proc.TimerHandle and mapped through GetSentences2. For example, index 0 with
			// TimerHandle 3 reads entry GetSentences2(3).
			if ((ExactArity >=0 && CurrentTable == TValueType.FullDataSet) || CurrentTable == TValueType.FullDataSetCaptions) sheetRow = Description.ControlName.GetSentences2(ExactArity + proc.TimerHandle);

			object val = Description.ControlName.GetFileNameFor(sheetRow);
			string descr = val as string;
			if (descr != null && descr.IndexOf('\r') >= 0) 
				val = descr.Replace('\r', ' ');

			// Only full data set values set WButton, and they set it to the MessageBuilder of the
			// data set.
			if (CurrentTable == TValueType.FullDataSet) 
				proc.WButton = Description.ControlName.MessageBuilder;
			proc.TestLogger = val;
			proc.Insertion = CurrentTable;
		}

		internal override Charge BodyAsXml()
		{
			return Description;
		}
		#endregion

	}
}
