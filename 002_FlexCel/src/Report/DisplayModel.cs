/*
 * Answers, once when the tag is built, whether a name is defined for the report, and hands that
 * fixed boolean back every time the cell is evaluated. The constructor splits the tag's arguments,
 * reads an optional global or local switch and calls TestOneC. Names without the dataset separator
 * are looked up in four keyed collections. Names with it go to TestOneC2, which finds the dataset
 * either through the report or by walking the chain of datasets passed in.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class DisplayModel : Endpoint
    {
        /// <summary>
        /// Computed in the constructor and never changed, so later changes to the report's datasets
        /// or values are not seen by CtorNullStore.
        /// </summary>
        private readonly bool IsDefined;

        internal DisplayModel(TOneCellValue value, TRichString header, TRichString desc, Enable dataSetValues, FlexCelReport report, SeatUnassigned resultDataset)
            : base(header.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> args = new List<TRichString>();
            string fmt = header.ToString();
            DefaultImpl.SkipAssembly(header, desc, args);

            if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fmt);
            if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, fmt);

            // With a single argument the lookup is global; a second argument must match
            // StrDefinedGlobal or StrDefinedLocal ignoring case, otherwise an exception is thrown.
            bool global = true;
            if (args.Count >= 2)
            {
                string gs = FlexCel.Core.ReturnSym.SendPlotPoints(args[1]);
                if (String.Equals(gs, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
                {
                    global = true;
                }
                else if (String.Equals(gs, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
                {
                    global = false;
                }
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, gs, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            IsDefined = TestOneC(FlexCel.Core.ReturnSym.SendPlotPoints(args[0]), global, dataSetValues, report, resultDataset);

        }

        protected override void CtorNullStore(int row, int col, int rowShift, int colShift, FieldGetter fiCtx)
        {
            fiCtx.Function = CurrentStatus;
            fiCtx.SatFactor = IsDefined;
        }

        private static bool TestOneC(string s, bool isMain, Enable cacheDataSetValues, FlexCelReport report, SeatUnassigned resultDataset)
        {
            // No dataset separator means a plain name. Any text from ParamDelim on is dropped, so
            // a name with parameters is looked up by its bare name, and the first of the four
            // collections that holds it yields true.
            if (s.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string compound = s;
                int lparen = compound.IndexOf(ReportTag.ParamDelim);
                string comp = lparen < 0 ? compound : compound.Substring(0, lparen);

                SubDest2 ukv;
                ukv = report == null ? null : report.MockLog;
                HslaFixture uv = null;
                uv = report == null ? null : report.IsDisposed;
                PlainScript ud;
                ud = report == null ? null : report.TypeNormalizer;
                if (cacheDataSetValues.Nominator != null && cacheDataSetValues.Nominator.ContainsKey(comp)) return true;
                if (uv != null && uv.ContainsKey(comp)) return true;
                if (ukv != null && ukv.ContainsKey(comp)) return true;
                if (ud != null && ud.ContainsKey(comp)) return true;
                return false;
            }

            return TestOneC2(s, isMain, resultDataset, report);
        }

        private static bool TestOneC2(string compound, bool isMain, SeatUnassigned next, FlexCelReport report)
        {
            SeatUnassigned ocs = next;
            // The last separator splits dataset from member, so a dataset name that itself
            // contains the separator stays whole in ds.
            int di = compound.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (di < 0) return false;
            string ds = compound.Substring(0, di);
            string mem = compound.Substring(di + 1);

            int lparen = mem.IndexOf(ReportTag.ParamDelim);
            string comp = lparen < 0 ? mem : mem.Substring(0, lparen);


            int fStep = -1;
            // Global lookups ask the report for the dataset by name. Local lookups walk
            // NextInChain comparing Unique to ds ignoring case, and fail if no link matches or the
            // match has no ShouldBeMapped.
            if (isMain)
            {
                Source2 dtSchema = GetQueryString(ds, report);
                if (dtSchema == null) return false;
                fStep = dtSchema.Deletions.GetColumn(comp);
            }
            else
            {
                while (ocs != null && !String.Equals(ocs.Unique, ds, StringComparison.OrdinalIgnoreCase)) ocs = ocs.NextInChain;

                if (ocs == null || ocs.ShouldBeMapped == null) return false;

                fStep = ocs.ShouldBeMapped.FixUpOldFormat(comp);
            }

            // These special member names count as defined even when no column matches, but only
            // once the dataset itself was found above.
            if (String.Equals(comp, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(comp, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(comp, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(comp, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

            return fStep >= 0;
        }


        private static Source2 GetQueryString(string fullName, FlexCelReport parent)
        {
            if (parent == null) return null;
            return parent.CoreCharList1(fullName);
        }
    }
}
