using System;
using System.Collections.Generic;
using FlexCel.Core;
#if (WPF)
using System.Windows.Media;
#else
#if (METRO)
using ColorC = Windows.UI.Color;
#else
using ColorC = System.Drawing.Color;
#endif
#endif

namespace FlexCel.Report
{
    internal class DbUtil : TTagValue
    {
        readonly bool DelAndC1Table;

        internal DbUtil(TOneCellValue vc, TRichString name, TRichString anacondaMembrane, TLevelExpressions ss, FlexCelReport report, TBand marker)
            : base(name.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> xtypeParams = new List<TRichString>();
            string unescapedName = name.ToString();
            TTagParser.RuleTypeFor(name, anacondaMembrane, xtypeParams);
            if (xtypeParams.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, unescapedName);
            if (xtypeParams.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, unescapedName);

            bool Global = true;
            if (xtypeParams.Count >= 2)
            {
                string autoStartup = xtypeParams[1].AuthCodePrompt();
                if (String.Equals(autoStartup, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) { Global = true; }
                else if (String.Equals(autoStartup, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) { Global = false; }
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, autoStartup, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);

            }

            DelAndC1Table = CanGoBack(xtypeParams[0].AuthCodePrompt(), Global, ss, report, marker);
        }

        protected override void DoEvaluate(int sr, int sc, int r, int c, TReportValue v)
        {
            v.ValueType = ValueType;
            v.Value = DelAndC1Table;
        }

        private static bool CanGoBack(string db, bool t, TLevelExpressions ss, FlexCelReport report, TBand marker)
        {
            if (db.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string dbName = db;
                int i = dbName.IndexOf(ReportTag.ParamDelim);
                string sql = i < 0 ? dbName : dbName.Substring(0, i);

                if (ss.Expressions != null && ss.Expressions.ContainsKey(sql)) return true;
                if (report != null && report.CommitTimeout != null && (report.CommitTimeout).ContainsKey(sql)) return true;
                if (report != null && report.Portable != null && (report.Portable).ContainsKey(sql)) return true;
                if (report != null && report.NodeStartIndex != null && (report.NodeStartIndex).ContainsKey(sql)) return true;

                return false;
            }

            return ResizeImage(db, t, marker, report);
        }

        private static bool ResizeImage(string fullName, bool t, TBand marker, FlexCelReport report)
        {
            TBand currentMarker = marker;
            int i = fullName.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (i < 0) return false;

            string db = fullName.Substring(0, i);
            string fieldname = fullName.Substring(i + 1);
            int ie = fieldname.IndexOf(ReportTag.ParamDelim);
            string pname = ie < 0 ? fieldname : fieldname.Substring(0, ie);

            int nameConstruct = -1;
            if (t)
            {
                TReportDataSet cb = Askpass(db, report);
                if (cb == null) return false;
                nameConstruct = cb.Table.GetColumn(pname);
            }
            else
            {
                while (currentMarker != null)
                {
                    if (string.Equals(currentMarker.Path, db, StringComparison.OrdinalIgnoreCase)) break;
                    currentMarker = currentMarker.MapParent;
                }

                if (currentMarker == null || currentMarker.Data == null) return false;

                nameConstruct = currentMarker.Data.FindColumn(pname);
            }

            if (String.Equals(pname, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
                pname.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) //Keep endsWith. Could be DataSource_Name.TBlock_FullDsCaptions
                return true;

            if (String.Equals(pname, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
                pname.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) //Keep endsWith. Could be DataSource_Name.TBlock_FullDs
                return true;

            if (String.Equals(pname, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(pname, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;

            return nameConstruct >= 0;
        }

        private static TReportDataSet Askpass(string e, FlexCelReport r)
        {
            if (r == null) return null;
            return r.SetReplayData(e);
        }
    }

    internal class BundleConfig : TTagValue
    {
        readonly TOneCellValue PathButton;
        TFormatDictionaries YyRindex;

        private BundleConfig(string helpTag, TOneCellValue vc, TOneCellValue vc2, TFormatDictionaries logoutHook)
            : base(helpTag, TValueType.DefinedFormat, -1)
        {
            PathButton = vc2;
            YyRindex = logoutHook;
        }

        internal static BundleConfig ReadDateTime(string helpTag, TOneCellValue vc, TOneCellValue vc2, TFormatDictionaries logoutHook)
        {
            return new BundleConfig(helpTag, vc, vc2, logoutHook);
        }


        protected override void DoEvaluate(int sr, int sc, int r, int c, TReportValue v)
        {
            TReportValue tmp = new TReportValue();

            PathButton.Evaluate(sr, sc, r, c, tmp);

            bool colors = YyRindex.ContainsFormat(FlexCel.Core.ReactiveList.ValueToText(tmp.Value));
            v.ValueType = ValueType;
            v.Value = colors;
        }
    }
}
