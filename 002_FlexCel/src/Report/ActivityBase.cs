/*
 * Works out, once when a report tag is built, whether a name is defined, and returns that fixed
 * boolean each time the tag is evaluated. The constructor takes one or two arguments: a name, and
 * an optional scope word that must match the global or local keyword, ignoring case. Scope
 * defaults to global. Plain names are looked up in four name tables held by the config and the
 * owning report. Names containing the database separator are split into table and column, then
 * resolved through the report's tables (global) or by walking up the chain of data sources
 * (local).
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
	internal class ActivityBase: SearchPanel
	{
		private readonly bool IsDefinedValue;

		internal ActivityBase(TOneCellValue aCellValue, TRichString Tag, TRichString TagParams, MainStrings Config, FlexCelReport Owner, MasterWithList DataSource): base(Tag.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> args = new List<TRichString>();
			string TagText = Tag.ToString();

			ActionLog.ObjectFromYaml(Tag, TagParams, args);

			// Fewer than one or more than two arguments are reported through
			// FlxMessages.ThrowException before any lookup.
			if (args.Count < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText);
			}

			if (args.Count > 2)
			{
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText);
			}

			bool IsGlobal = true;
			if (args.Count >= 2)
			{
				string scope = SearchPane.AddScope(args[1]);
				if (string.Equals(scope, ReportTag.StrDefinedGlobal, System.StringComparison.OrdinalIgnoreCase))
					IsGlobal = true;
				else if (string.Equals(scope, ReportTag.StrDefinedLocal, System.StringComparison.OrdinalIgnoreCase))
					IsGlobal = false;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, scope, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}

			IsDefinedValue = IsDefined(SearchPane.AddScope(args[0]), IsGlobal, Config, Owner, DataSource);
		}

		protected override void IsNullOrZero(int RowAbs, int ColAbs, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			// The value was computed in the constructor, so the row and column arguments have no
			// effect on it.
			Result.GetOnly = FOrdinal;
			Result.NextRoleIndex = IsDefinedValue;
		}

		private static bool IsDefined(string FullName, bool IsGlobal, MainStrings Config, FlexCelReport Owner, MasterWithList DataSource)
		{
			// Without the database separator the name is a plain name. Anything from the parameter
			// delimiter on is cut off before lookup. Each table is checked only when it is not
			// null, and the first hit returns true.
			if (FullName.IndexOf(ReportTag.DbSeparator, System.StringComparison.Ordinal) < 0)
			{
				string a = FullName;
				int p = a.IndexOf(ReportTag.ParamDelim);
				string name = p < 0 ? a : a.Substring(0, p);
                if (Config.BuffPosition != null && Config.BuffPosition.ContainsKey(name)) return true;
				
				ExecuteMethod ds = null;
				if (Owner != null) ds = Owner.ChildSections;
				if (ds != null && ds.ContainsKey(name)) return true;
				
				HeightTree dt = null;
				if (Owner != null) dt = Owner.DelayTime;
				if (dt != null && dt.ContainsKey(name)) return true;
			    
			    ConsumerInfo q = null;
				if (Owner != null) q = Owner.EndOfInput;
				if (q != null && q.ContainsKey(name)) return true;
				
				return false;
			}
			return IsFieldDefined(FullName, IsGlobal, DataSource, Owner);
		}

		private static bool IsFieldDefined(string FullName, bool IsGlobal, MasterWithList DataSource, FlexCelReport Owner)
		{
			MasterWithList dscol = DataSource;
			// Splitting at the last separator keeps any earlier separators inside the table name.
			// The column part then loses anything from the parameter delimiter on.
			int s = FullName.LastIndexOf(ReportTag.DbSeparator, System.StringComparison.Ordinal);
			if (s < 0) return false;
		    string tableName = FullName.Substring(0, s);
		    string columnName = FullName.Substring(s + 1);
		    int e = columnName.IndexOf(ReportTag.ParamDelim);
		    string name = e < 0 ? columnName : columnName.Substring(0, e);

			int iDataCol = -1;

		    if (IsGlobal)
			{
			    UriExtensions tt = GetTable(tableName, Owner);
			    if (tt == null) return false;
			    else iDataCol = tt.Databases.GetColumn(name);
			}
			else
			{
				// Local scope walks from the current data source up through ReturnTo, comparing
				// names ignoring case in the current culture. A source that is missing or has no
				// column data means undefined.
				while (dscol != null && !string.Equals(dscol.HandlerName, tableName, System.StringComparison.CurrentCultureIgnoreCase))
					dscol = dscol.ReturnTo;

				if (dscol == null || dscol.AddressTaken == null) return false;
				else iDataCol = dscol.AddressTaken.OnAttached(name);
			}

			// These special column names count as defined without a matching column, but only once
			// the table was found, since a missing table has already returned false.
			if (string.Equals(name, ReportTag.StrFullDsCaptions, System.StringComparison.OrdinalIgnoreCase))
				return true;
			if (string.Equals(name, ReportTag.StrRowCountColumn, System.StringComparison.OrdinalIgnoreCase))
				return true;
			if (string.Equals(name, ReportTag.StrRowPosColumn, System.StringComparison.OrdinalIgnoreCase))
				return true;
			if (string.Equals(name, ReportTag.StrFullDs, System.StringComparison.OrdinalIgnoreCase))
				return true;

			return iDataCol >=0;
		}

	    private static UriExtensions GetTable(string TableName, FlexCelReport Owner)
	    {
	        if (Owner == null) return null;
	        return Owner.WriteTables(TableName);
	    }
	  }
}
