/*
 * Decides whether a name is defined and exposes that answer as the tag's value. The constructor
 * splits the tag parameters into one or two arguments. The first argument is the name. The
 * optional second argument picks a global or local lookup. The answer is computed once, either
 * from table and report collections or from a data source's columns. Each evaluation then only
 * copies the stored boolean into the context.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Returns true if the DataBase name is a defined name.
    /// </summary>
    internal class GoToStatement : SystemTime
    {
        /// <summary>
        /// This is fixed at construction, so every row that evaluates this tag gets the same
        /// answer.
        /// </summary>
        private readonly bool IsDefinedValue;
        internal GoToStatement(TOneCellValue c, TRichString param, TRichString pars, NonceDataTable dt, FlexCelReport fr, BsonBinaryType range)
            : base(param.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> args = new List<TRichString>();
            string tag = param.ToString();
            ClassMapBase.OnSwitchMode(param, pars, args);
            // Exactly one or two arguments are accepted, and any other count throws.
            if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
            if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);

            // Global is the default when only the name is given. A second argument must match
            // StrDefinedGlobal or StrDefinedLocal, ignoring case, or it throws.
            bool globalParam = true;
            if (args.Count >= 2)
            {
                string sLocal = CustomLanguage.GetSecondaries(args[1]);
                if (string.Equals(sLocal, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) globalParam = true;
                else if (string.Equals(sLocal, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) globalParam = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, sLocal, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            IsDefinedValue = IsDefined(CustomLanguage.GetSecondaries(args[0]), globalParam, dt, fr, range);
        }

        protected override void Dictionary1(int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            ctx.VersionElement = NetFxNotFound;
            ctx.Visitor = IsDefinedValue;
        }

        private static bool IsDefined(string s, bool v, NonceDataTable dt, FlexCelReport fr, BsonBinaryType range)
        {
            // A name without DbSeparator is looked up as a whole table. Any text from ParamDelim
            // on is cut away, so for A<ParamDelim>B only A is looked up. The name is checked in
            // dt.DivInteger, then in the report's ExpiryDate, UrlRegex and ClassNameRegex
            // collections, and the first hit wins. When fr is null, only dt is checked, and dt
            // itself must not be null.
            if (s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string s2 = s;
                int idx = s2.IndexOf(ReportTag.ParamDelim);
                string sDTOnly = idx < 0 ? s2 : s2.Substring(0, idx);

                SymbolicValue n = null;
                if (fr != null) n = fr.UrlRegex;
                LayersPad fe = null;
                if (fr != null) fe = fr.ExpiryDate;
                CharSerializer sn = null;
                if (fr != null) sn = fr.ClassNameRegex;

                if (dt.DivInteger != null && dt.DivInteger.ContainsKey(sDTOnly)) return true;
                if (fe != null && fe.ContainsKey(sDTOnly)) return true;
                if (n != null && n.ContainsKey(sDTOnly)) return true;
                if (sn != null && sn.ContainsKey(sDTOnly)) return true;
                return false;
            }

            return IsColumnDefined(s, v, range, fr);
        }

        /// <summary>
        /// The name is split at the last DbSeparator, so the table part may itself contain
        /// separators. A global lookup asks the report for the data source. A local lookup walks
        /// the range chain through SubValue until Quality matches, ignoring case.
        /// </summary>
        private static bool IsColumnDefined(string s, bool v, BsonBinaryType range, FlexCelReport fr)
        {
            BsonBinaryType nn = range;
            int idx = s.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            // IsDefined only calls this when a separator is present, so the guard matters just for
            // direct callers.
            if (idx < 0) return false;
            string DBName = s.Substring(0, idx);
            string colName = s.Substring(idx + 1);

            int idxC = colName.IndexOf(ReportTag.ParamDelim);
            string colNameOnly = idxC < 0 ? colName : colName.Substring(0, idxC);

            int col = -1;
            if (v)
            {
                ServiceSuspend i = GetDataSource(DBName, fr);
                // Once this returns false, the special column names below are not reached either,
                // so they count as defined only when the table exists.
                if (i == null) return false;
                col = i.ControlName.GetColumn(colNameOnly);
            }
            else
            {
                while (nn != null && !string.Equals(nn.Quality, DBName, StringComparison.OrdinalIgnoreCase))
                    nn = nn.SubValue;

                if (nn == null || nn.DefaultModel == null) return false;
                col = nn.DefaultModel.ReadAttribulte(colNameOnly);
            }

            // Special column names count as defined even though no real column carries them. They
            // are also accepted after a dotted prefix, as in X.StrFullDs.
            if (string.Equals(colNameOnly, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) || colNameOnly.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameOnly, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || colNameOnly.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameOnly, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(colNameOnly, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            // Both GetColumn and ReadAttribulte must return a negative number for a missing
            // column, and a negative number then gives false.
            return col >= 0;
        }

        private static ServiceSuspend GetDataSource(string DBName, FlexCelReport fr)
        {
            // With no report there is no data source, so global column checks report false.
            if (fr == null) return null;
            return fr.GetIListCount(DBName);
        }
    }
}
