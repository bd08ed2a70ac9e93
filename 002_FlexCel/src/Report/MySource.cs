/*
 * Joins the values of a table column into one string. The factory splits the tag into four
 * parameters and takes the table and column from the first one. It uses the second parameter as
 * the separator, builds a one-cell band over the table, and compiles the third and fourth
 * parameters into expressions for the base class. Evaluation walks the records of that band and
 * appends each non-empty value, with the separator between values.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	#region MySource
	internal class MySource:LeafOEM
	{
		#region Private Variables
		/// <summary>
		/// Text placed between consecutive values; it is a single space when the second parameter
		/// is omitted.
		/// </summary>
		private string FDataSep;
		#endregion

		private MySource(string Context, TOneCellValue ParentValue, FieldSpec Band, int ColNumber, FlexCel.Core.SparkleChange ValueExpr, FlexCel.Core.SparkleChange FilterExpr,
			string ValueText, string DataSep, TValueType SymbolType)
			: base(Context, ParentValue, Band, ColNumber, ValueExpr, FilterExpr, ValueText, SymbolType)
		{
			FDataSep = DataSep;
		}

		/// <summary>
		/// Creates a function from the template file that joins the values of a column into a single string.
		/// Parameters: Table.Column, separator, value expression and filter.
		/// <returns>A new userfunction</returns>
		/// </summary>
		internal static Require VerifyAssigned(ExcelFile Xls, EventNumber Events, int FontIndex, TOneCellValue ParentValue, TRichString Expression, TRichString ParamText, FieldSpec Band, FlexCelReport Report)
		{
			TRichString[] Pars = new TRichString[4];
			// Parameters left out of the tag stay null in Pars, and each later use checks for
			// that.
			UrlEndpoints.Delete6(Expression, ParamText, Pars, true);

			string Table;
			string Value;
			TRichString SearchColumn;

			// Splits the first parameter into table and column names; the last argument is true
			// when a third parameter is present.
			HomeEndpoint.BundleUrl(Pars[0], out Table, out Value, out SearchColumn, Pars[2] != null);

			string FormatSep;

			if (Pars[1] != null)
			{
				// The separator is evaluated and converted with the invariant culture, so a
				// numeric 1.5 becomes "1.5" whatever the locale.
				FormatSep = Convert.ToString(UrlEndpoints.SwitchMode7(Pars[1]), CultureInfo.InvariantCulture);
			}
			else
			{
				FormatSep = " ";
			}

			EffectData Dataset = Report.StaticMethod(Table, Pars[0].ToString());
			// A one-cell (1,1,1,1) band over the dataset, nested in Band and registered with it
			// through CollectStats when Band exists.
			FieldSpec tc = new FieldSpec(Dataset.SimpleField(Band, Report.TreeNodes, Report.Level2), Band, new TXlsCellRange(1, 1, 1, 1), Table, TimeAuto.ElementMap, false, Table, false);
			if (Band != null) Band.Outputs.CollectStats(tc);

			FlexCel.Core.SparkleChange ConditionCompiled = null;
			// A third parameter that is empty or only whitespace counts as absent.
			if (Pars[2] != null && Pars[2].ToString().Trim().Length > 0)
			{
				ConditionCompiled = new FlexCel.Core.SparkleChange(Pars[2].ToString(), Xls, tc, Report, Events);
			}

			FlexCel.Core.SparkleChange CondValues = null;
			if (Pars[3] != null && Pars[3].ToString().Trim().Length > 0)
			{
				CondValues = new FlexCel.Core.SparkleChange(Pars[3].ToString(), Xls, tc, Report, Events);
			}

			int colNumber = -1;
			// The column index is looked up only when there is no value expression; otherwise it
			// stays -1 and the expression supplies the values.
			if (ConditionCompiled == null) colNumber = tc.Checksum.GetArgument(Value);

			return new MySource(Expression.ToString(),
				ParentValue,
				tc,
				colNumber,
				ConditionCompiled,
				CondValues,
				(string)Pars[2],
				FormatSep,
				TValueType.Aggregate);
		}

		protected override void SetStrictMode(int Row, int Col, int RowOfs, int ColOfs, BindResult Output)
		{
			Output.EvalContext = Tabbed;
			CultureInfoDTO cdt = ChunkRecs.Checksum;
			// AddLocal starts the walk, GetSymbols ends it, and RunItemFunc runs after every
			// record.
			cdt.AddLocal();

			System.Text.StringBuilder StBuilder = new System.Text.StringBuilder();
			bool First = true;
			while (!cdt.GetSymbols())
			{
				try
				{
					// Records for which GetNamespaces returns true add nothing to the text.
					if (GetNamespaces(cdt, Row, Col, RowOfs, ColOfs, Output)) continue;
					object Value = FindButton(cdt, Row, Col, RowOfs, ColOfs, Output);
                    // Values that are null or flagged by NodeAt are skipped and do not add a
                    // separator, so "a", null, "b" with "," gives "a,b".
                    if (XmlSerializer.NodeAt(Value) || Value == null) continue;

					if (!First && FDataSep != null)
					{
						StBuilder.Append(FDataSep);
					}
					StBuilder.Append(Value.ToString());
					First = false;
				}
				finally
				{
					// Being in finally, RunItemFunc also runs on the continue paths and when an
					// exception is thrown, so every record is stepped past.
					cdt.RunItemFunc();
				}
			}
			
			// When no record adds a value, the result is the empty string.
			Output.Aspect34 = StBuilder.ToString();
		}
	}
	#endregion
}
