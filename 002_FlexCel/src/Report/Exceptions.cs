/*
 * Implements a lookup tag. The constructor resolves the table through the report and finds the
 * index of the result column, and it throws if either is missing. Evaluation first evaluates the
 * search value expression, then asks the table for the result column of the record whose search
 * columns match that value. The search value expression belongs to this instance and is disposed
 * with it.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class Exceptions:Require
	{
		/// <summary>
		/// Parsed expression that yields the key to search for; this instance owns it and disposes
		/// it in Dispose.
		/// </summary>
		private TOneCellValue FSearchValue;
		/// <summary>
		/// Index of the column whose value is returned; the constructor throws unless GetColumn
		/// gives a value of zero or more.
		/// </summary>
		private int FResultColumn;
		private EffectData FDataSet;
		string FSearchColumns;
		
		private Exceptions(string Context, TOneCellValue ParentValue, string TableName, string SearchColumns, TOneCellValue SearchValue, string ResultColumn, int FontIndex, FlexCelReport Report, string FullExpression):base(Context, TValueType.Lookup, FontIndex)
		{
			FSearchValue = SearchValue;
			FDataSet = Report.LowerBound(TableName);
			// The error reports both the table name and the whole tag text, so the failing tag can
			// be found in the template.
			if (FDataSet == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, TableName, FullExpression);

			FResultColumn = FDataSet.Rotate180.GetColumn(ResultColumn);
			if (FResultColumn < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ResultColumn, TableName);

			FSearchColumns = SearchColumns;
		}

		/// <summary>
		/// The search value is disposed only when disposing is true, and the finally block makes
		/// sure base disposal still runs if that Dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (FSearchValue != null)
					{
						FSearchValue.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Creates a "Lookup" function from the template file.
		/// Syntax: =Lookup(Table, Col, Value, OutputCol)
		/// Table: The table that contains the data.
		/// Col: The column that is searched.
		/// Value: The value we are searching.
		/// OutputCol: The column from where to get the value.
		/// </summary>
		/// <returns>A new userfunction</returns>
		internal static Exceptions TestMoveLeft(ExcelFile Xls, EventNumber Events, FieldSpec Band, FlexCelReport Report, TOneCellValue ParentValue, TRichString Expression, TRichString ParamText)
		{
			// The four parameters are, in order: table, search columns, search value and result
			// column.
			TRichString[] Pars = new TRichString[4];
			// MergeTo fills ARow by reference, and TestEnUs then reads it; because MergeTo is the
			// inner call, it always runs first.
			int ARow = -1;
			UrlEndpoints.GetRegions(Expression, ParamText, Pars);
			int InternalFont = -1;
			// The tag keeps its own font only when the first rich-text run starts at character 0;
			// otherwise InternalFont stays -1.
			if (Expression.RTFRunCount > 0 && Expression.RTFRun(0).FirstChar == 0) InternalFont = Expression.RTFRun(0).FontIndex;

			return new Exceptions(Expression.ToString(),
				ParentValue,
				Pars[0].ToString(),
				Pars[1].ToString(),
				UrlEndpoints.TestEnUs(UrlEndpoints.MergeTo(Xls, Pars[2], ref ARow), Xls, Events, ARow, Band, Report),
				Pars[3].ToString(),
				InternalFont,
				Report,
				Expression.ToString());					
		}

		protected override void SetStrictMode(int Row, int Col, int RowOfs, int ColOfs, BindResult Output)
		{
			Output.EvalContext = Tabbed;
			// The search value goes into a separate result holder built from Output's Prepare1, so
			// Output is only written once the lookup is done.
			BindResult PartA = new BindResult(Output.Prepare1);
			FSearchValue.InitObj3(Row, Col, RowOfs, ColOfs, PartA);
			object Value = null; ;
			// An array result supplies one key per search column; any other value is wrapped, so 5
			// becomes new object[] { 5 }.
			object[] OArr = PartA.Aspect34 as object[];
			if (OArr != null)
				Value = FDataSet.Rotate180.Lookup(FResultColumn, FSearchColumns, OArr);
			else
				Value = FDataSet.Rotate180.Lookup(FResultColumn, FSearchColumns, new object[] { PartA.Aspect34 });
			// When the lookup gives null, the output is null and the text clean-up below is
			// skipped.
			if (Value == null)
			{
				Output.Aspect34 = null;
				return;
			}

			object aValue = Value;
			string va = aValue as string;
			// Each carriage return in a string result becomes a space, so "a\r\nb" is output as "a
			// \nb".
			if (va != null && va.IndexOf('\r') >= 0)
				aValue = va.Replace('\r', ' ');

			Output.Aspect34 = aValue;
		}
	}
}
