using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH)
	using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{
	internal class UserDatabase: FuncBuilder
	{
		 private bool IsDefined;
		 internal UserDatabase(TOneCellValue DefaultValue, TRichString FullTag, TRichString Parameters, OracleDelegate DataInfo, FlexCelReport Report, UnaryPixelOp Band):base(FullTag.ToString(), TValueType.Defined, -1)
		{				
			List<TRichString> words = new List<TRichString>();

			string ln = FullTag.ToString();
			EventSpec.GetFirstLine(FullTag, Parameters, words);
			if (words.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ln);
			if (words.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ln);


			bool definedGlobal = true;
			if (words.Count >= 2)
			{
				string globalSt = LogEventInfo.CompareField(words[1]);
				if (String.Equals(globalSt, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
					definedGlobal = true;
				else if (String.Equals(globalSt, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
					definedGlobal = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, globalSt, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}
					
			this.IsDefined = ToStream(LogEventInfo.CompareField(words[0]), definedGlobal, DataInfo, Report, Band);
		}

		protected override void MyMethod(int Row, int Col, int RowOffset, int ColOffset, XmlFoldStart Value)
		{
			Value.GenericMi = this.Chunk;
			Value.AdoAdapter = IsDefined;
		}

		private static bool ToStream(string Expression, bool Global, OracleDelegate DataInfo, FlexCelReport Report, UnaryPixelOp Band)
		{
			if (Expression.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string s = Expression;
				int i = s.IndexOf(ReportTag.ParamDelim);
				string tableName = i < 0? s: s.Substring(0, i);

				SqlDbTypeEx myDbTypeEx = null;
				if (Report != null) myDbTypeEx = Report.ChangedSubject;
				NLogLogger myLogger = null;
				if (Report != null) myLogger = Report.Initial;
				Contributor myConstants = null;
				if (Report != null) myConstants = Report.ConstantsID;

				if (DataInfo.UriRouter != null && DataInfo.UriRouter.ContainsKey(tableName)) return true;
				if (myLogger != null && myLogger.ContainsKey(tableName)) return true;

				if (myDbTypeEx != null && myDbTypeEx.ContainsKey(tableName)) return true;
				if (myConstants != null && myConstants.ContainsKey(tableName)) return true;
				return false;
			}

			return GetStackRange(Expression, Global, Band, Report);
		}

		private static bool GetStackRange(string Expression, bool Global, UnaryPixelOp Band, FlexCelReport Report)
		{
			UnaryPixelOp lDb = Band;
			int i = Expression.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
			if (i < 0) return false;

			string table = Expression.Substring(0, i);
			string column = Expression.Substring(i + 1);
			int p1 = column.IndexOf(ReportTag.ParamDelim);
			string columnName = p1 < 0? column: column.Substring(0, p1);

			int columnIndex = -1;
			if (Global)
			{
				ConstantFold query = IsValidType(table, Report);
				if (query == null) return false;

                columnIndex = query.RelatedSymbols.GetColumn(columnName);
			}
			else
			{
				while (lDb != null)
				{
					if (string.Equals(lDb.ClrNamespace, table, StringComparison.CurrentCultureIgnoreCase)) break;
					lDb = lDb.Member5;
				}

				if (lDb == null || lDb.ExpectedType == null) return false;
				columnIndex = lDb.ExpectedType.HasNestedTypes(columnName);
			}


			if (String.Equals(columnName, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
			if (String.Equals(columnName, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (String.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
			if (String.Equals(columnName, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;


			return columnIndex >= 0;
		}

		private static ConstantFold IsValidType(string TableName, FlexCelReport Report)
		{
			if (Report == null) return null;
			return Report.Static(TableName);
		}
	}
}
