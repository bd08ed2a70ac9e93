/*
 * Implements a tag that answers whether a name is defined. The constructor parses one or two
 * arguments, resolves the name once through GetNonce, and stores the answer, which MediaMixin1
 * returns on every evaluation without looking again. Names without the dataset separator are
 * searched in the block and report collections. Names containing it are split into dataset and
 * field and checked by SetUnchecked.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class NormalBlendOp : ComboBoxWidget
    {
        #region Private Fields
        private bool Expires;
        #endregion

        #region Constructor

        internal NormalBlendOp(TOneCellValue Set, TRichString name, TRichString configuration, CsrfFixture Block, FlexCelReport report, IndexBased Dataset) :
            base(name.ToString(), TValueType.Defined, -1)
        {
            List<TRichString> args = new List<TRichString>(2);
            string defName = name.ToString();
            Slink32.TestMapRegex(name, configuration, args);
            
            // The first argument is the name. The optional second chooses global or local lookup,
            // compared case-insensitively; any other text throws ErrInvalidDefinedGlobal, and
            // without it the lookup is global.
            if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, defName);
            if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, defName);

            bool globalDefined = true;
            if (args.Count >= 2)
            {
                string stateGlobal = OrMatcher.BindSelect(args[1]);
                if (String.Equals(stateGlobal, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
                    globalDefined = true;
                else if (String.Equals(stateGlobal, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
                    globalDefined = false;
                else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, stateGlobal, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
            }

            // The answer is fixed at construction, so later changes to the collections it checked
            // do not alter the value.
            Expires = GetNonce(OrMatcher.BindSelect(args[0]), globalDefined, Block, report, Dataset);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Calculates the value for the field.
        /// </summary>
        protected override void MediaMixin1(int IsLocal6, int Phase3, int Model9, int OperationType7, RangeSlider Param)
        {
            Param.CheckRed = ColonAssign;
            Param.RelationalMask = Expires;
        }
        #endregion

        private static bool GetNonce(string name, bool globalLookup, CsrfFixture Block, FlexCelReport report, IndexBased Dataset)
        {
            // A name with no separator is a plain name. Text from ParamDelim onward is dropped,
            // and the rest is searched in Block.Select, then ProtocolOn, VersionElement and
            // TheGraph, with the first hit returning true. Block must be non-null here, while a
            // null report just skips the three report collections.
            if (name.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string fieldName = name;
                int pos = fieldName.IndexOf(ReportTag.ParamDelim);
                string f_name = pos < 0 ? fieldName : fieldName.Substring(0, pos);
                var func = (report == null) ? null : report.VersionElement;
                var arg = (report == null) ? null : report.ProtocolOn;
                var node = (report == null) ? null : report.TheGraph;
                if (Block.Select != null)
                    if (Block.Select.ContainsKey(f_name)) return true;
                if (arg != null)
                    if (arg.ContainsKey(f_name)) return true;
                if (func != null)
                    if (func.ContainsKey(f_name)) return true;
                if (node != null)
                    if (node.ContainsKey(f_name)) return true;
                return false;
            }

            return SetUnchecked(name, globalLookup, Dataset, report);
        }

        private static bool SetUnchecked(string name, bool globalLookup, IndexBased AfterAct, FlexCelReport report)
        {
            IndexBased ds = AfterAct;

            // Splitting at the last separator keeps any earlier separators in the dataset name:
            // for A<sep>B<sep>C, the dataset part is A<sep>B and the field is C.
            int pos = name.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (pos < 0) return false;

            string ds_name = name.Substring(0, pos);
            string f_name = name.Substring(pos + 1);

            int position = f_name.IndexOf(ReportTag.ParamDelim);
            string fname = position < 0 ? f_name : f_name.Substring(0, position);

            int index = -1;
            if (globalLookup)
            {
                ChainsawTarget f = SetText(ds_name, report);
                if (f == null) return false;
                index = f.Param1.GetColumn(fname);
            }
            else
            {
                // Local lookup walks outward through Forename until a dataset name matches,
                // ignoring case. Reaching the end of the chain, or a dataset without
                // SlidingTimeout, means the name is not defined.
                while (ds != null && !String.Equals(ds.AdditionalKeys, ds_name, StringComparison.CurrentCultureIgnoreCase))
                {
                    ds = ds.Forename;
                }
                if (ds == null || ds.SlidingTimeout == null) return false;
                index = ds.SlidingTimeout.Present(fname);
            }

            // These special column names count as defined without a real column. This only applies
            // once the dataset was found, because the earlier returns give false first.
            if (String.Equals(fname, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(fname, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(fname, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (String.Equals(fname, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;
            return index >= 0;
        }

        #region Parse Report Tags
        private static ChainsawTarget SetText(string name, FlexCelReport report)
        {
            if (report == null) return null;
            return report.ReaderSkip(name);
        }

        #endregion

    }
}
