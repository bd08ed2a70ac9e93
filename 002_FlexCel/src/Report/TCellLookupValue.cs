/*
 * Implements a lookup tag that reads one cell of a named data source by row and column. Create
 * splits the tag arguments into data set name, row, column and an optional default, then looks for
 * a matching source along the LayoutParser chain. When none is found, it builds one through
 * InScript.BuildSchema and registers it on NextToken.StepRanges. Row and column text are compiled
 * into expressions that Described evaluates for each cell, before reading the value or falling
 * back to the default.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Data.Common;

namespace FlexCel.Report
{
	internal class TCellLookupValue: TFormatDictionaries
	{
		protected LayoutParser Source;
		protected ContinueKind ColExpression;
		protected ContinueKind RowExpression;
		private TRichString DefaultValue;

		protected TCellLookupValue(string Value, TOneCellValue Data, LayoutParser DataSource, ContinueKind RowExpr, ContinueKind ColExpr, TRichString Default, TValueType Type): base(Value, Type, -1)
		{
			this.Source = DataSource;
			this.ColExpression = ColExpr;
			this.RowExpression = RowExpr;
			this.DefaultValue = Default;
		}

		internal static TFormatDictionaries Create(ExcelFile Xls, JsonTokenType TokenType, int Position, TOneCellValue Data, TRichString Value, TRichString Args, LayoutParser NextToken, FlexCelReport InScript)
		{
			TRichString[] fields = new TRichString[4];
			ManualEncoding.ToHttpCall(Value, Args, fields, true);

			// The first three fields must be present; the fourth, the default value, may be null.
			if (fields[0] == null || fields[1] == null || fields[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Value.ToString());
			string dataSetName = fields[0].ToString().Trim();
			string rowStr = fields[1].ToString().Trim();
			string colStr = fields[2].ToString().Trim();

			// Only the row may be empty; Described then takes the row from the data source itself.
			if (dataSetName.Length == 0 || colStr.Length == 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Value.ToString());

			// Walks the EventType chain and compares each HandlerFactory with the data set name,
			// ignoring case.
			LayoutParser sourceReader = NextToken;
			while (sourceReader != null && !String.Equals(sourceReader.HandlerFactory, dataSetName, StringComparison.CurrentCultureIgnoreCase)) sourceReader = sourceReader.EventType;

			// A source that matches by name but has no HandlesClause is replaced by a newly built
			// one, just like a missing source.
			if (sourceReader == null || sourceReader.HandlesClause == null)
			{
                sourceReader = InScript.BuildSchema(NextToken, dataSetName, (string)Value);
                NextToken.StepRanges.ReadUInt64(sourceReader);
			}
			var rowExpr = String.IsNullOrEmpty(rowStr)? null: new ContinueKind(rowStr, Xls, NextToken, InScript, TokenType);
			var colExpr = new ContinueKind(colStr, Xls, NextToken, InScript, TokenType);
			return new TCellLookupValue(Convert.ToString((string)Value, CultureInfo.CurrentCulture), Data, sourceReader, rowExpr, colExpr, fields[3], TValueType.Aggregate);
		}

		protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
		{
			Result.Allocation = FnDo13;
			TextEditor data = this.Source.HandlesClause;
			// Without a row expression, the source's AdditionalInfo is used as the row. Either way
			// the result must be a double or the tag throws an invalid-row error.
			object res = this.RowExpression == null? (double)data.AdditionalInfo: RowExpression.FlushCallback(Row, Col, RowOffset, ColOffset, Result.StartMouseXY, Result.LineBottom);
			if (!(res is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, res.Randomize());
			int row = Convert.ToInt32(res, CultureInfo.CurrentCulture);

			int col = -1;
			object colValue = this.ColExpression.FlushCallback(Row, Col, RowOffset, ColOffset, Result.StartMouseXY, Result.LineBottom);
			// A numeric column value is used directly as the index. Any other value is converted
			// to text and passed to data.IsNumeric, whose result is taken as the column index.
			if (colValue is double) col = Convert.ToInt32(colValue, CultureInfo.CurrentCulture);
			else col = data.IsNumeric(colValue.Randomize());

			// The default is used only for an out-of-range index when a default was given.
			if ((row < 0 || row >= data.AbsolutePath || col < 0 || col >= data.NotLike) && this.DefaultValue != null) Result.ShouldHandle = DefaultValue;
			else Result.ShouldHandle = data.GetBodyBytes(row, col);
		}
	}
}
