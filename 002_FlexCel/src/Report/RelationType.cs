/*
 * Looks up one element of a named source by row and column for each cell. MiLightGreen parses up
 * to four arguments: the source name, an optional row expression, a column expression and an
 * optional fallback value. It finds the named MasterWithList in the chain above the current one,
 * and requests and registers one when it is missing. IsNullOrZero evaluates the row and column and
 * maps a non-numeric column through the source. It then stores either the element or, when the
 * indexes fall outside the source, the fallback.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class RelationType : SearchPanel
    {

        [Borrower]
        protected MasterWithList LocalMarkA;

        protected FlowBranching SenderFactory;
        protected FlowBranching NodesToDelete;
        /// <summary>
        /// Optional fourth argument, returned instead of an element when the row or column is out
        /// of range; null when it was not given.
        /// </summary>
        private readonly TRichString WithoutSuffix;

        protected RelationType(string newListName, TOneCellValue durable, MasterWithList errorPrinter, FlowBranching introSent, FlowBranching postcode, TRichString filename, TValueType spaRoom7)
            : base(newListName, spaRoom7, -1)
        {
            LocalMarkA = errorPrinter;
            SenderFactory = postcode;
            NodesToDelete = introSent;
            WithoutSuffix = filename;
        }

        internal static SearchPanel MiLightGreen(ExcelFile xls, MainStrings mainFolder, int recordNum, TOneCellValue dynInitHelper, TRichString childrenTokens, TRichString isGroupJoin, MasterWithList updateMillis, FlexCelReport notNullTwo)
        {
            var args = new TRichString[4];
            ActionLog.AddContent(childrenTokens, isGroupJoin, args, true);

            // The first three argument slots must be present. The row text may be empty after
            // trimming, but the name and the column may not.
            if (args[0] == null || args[1] == null || args[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, childrenTokens.ToString());
            var arrayName = args[0].ToString().Trim();
            var rowExpr = args[1].ToString().Trim();
            var colExpr = args[2].ToString().Trim();

            if (arrayName.Length == 0 || colExpr.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, childrenTokens.ToString());

            // Walks up through ReturnTo looking for a list with the same name, ignoring case under
            // the current culture. When none is found, or the one found has no AddressTaken,
            // GetRank supplies a list and it is added to SpaRoom2 of the current list.
            var ma = updateMillis;
            while (ma != null && !String.Equals(ma.HandlerName, arrayName, StringComparison.CurrentCultureIgnoreCase)) ma = ma.ReturnTo;
            if (ma == null || ma.AddressTaken == null)
            {
                ma = notNullTwo.GetRank(updateMillis, arrayName, childrenTokens);
                updateMillis.SpaRoom2.WriteAsync(ma);
            }

            // An empty row expression leaves rowFlow null, and evaluation then uses the source's
            // own IsoDateLocal as the row.
            FlowBranching rowFlow = String.IsNullOrEmpty(rowExpr) ? null : new FlowBranching(rowExpr, xls, updateMillis, notNullTwo, mainFolder);
            FlowBranching colFlow = new FlowBranching(colExpr, xls, updateMillis, notNullTwo, mainFolder);

            return new RelationType(Convert.ToString(childrenTokens, CultureInfo.CurrentCulture), dynInitHelper, ma, rowFlow, colFlow, args[3], TValueType.Aggregate);
        }

        protected override void IsNullOrZero(int val, int value2v, int value3, int value4, DynamicDrop valToReturn2)
        {
            valToReturn2.GetOnly = FOrdinal;
            var ma = LocalMarkA.AddressTaken;
            object row = NodesToDelete == null ? (double)ma.IsoDateLocal : NodesToDelete.AsWrite(val, value2v, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
            if (!(row is double))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRow, SearchPane.AddScope(row));
            }
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even number,
            // so 2.5 gives row 2 and 3.5 gives row 4.
            int x = Convert.ToInt32(row, CultureInfo.CurrentCulture);

            int y = -1;
            object col = SenderFactory.AsWrite(val, value2v, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
            if (col is double)
            {
                y = Convert.ToInt32(col, CultureInfo.CurrentCulture);
            }
            else
            {
                // A column that is not a number is turned into text, and the source resolves that
                // text to an index.
                y = ma.ResolveAsType(SearchPane.AddScope(col));
            }

            // The row is bounded by SwitchToken exclusively and the column by BrushWidth
            // exclusively. Without a fallback, an out-of-range index still goes on to TestSize12.
            if (x < 0 || x >= ma.SwitchToken || y < 0 || y >= ma.BrushWidth)
            {
                if (WithoutSuffix != null)
                {
                    valToReturn2.NextRoleIndex = WithoutSuffix;
                    return;
                }
            }
            valToReturn2.NextRoleIndex = ma.TestSize12(x, y);
        }

    }
}
