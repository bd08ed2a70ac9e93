/*
 * Joins the values of one field across the records of a dataset into a single string. AddBody
 * parses up to four arguments into the dataset and field, a separator, and two optional compiled
 * expressions. MediaMixin1 then walks the records, skipping those for which SetMethod is true and
 * values that are null or rejected by NextQueueHash, and places the separator only between the
 * values it keeps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
    internal class XrdsNode : MapObserver
    {
        #region Private Fields
        string ReadAsDecimal;
        #endregion

        #region Constructor

        private XrdsNode(string name, TOneCellValue Set, IndexBased Dataset, int ArrayIndex, BitSet List, BitSet ResponsiblePerson, string ActualParameter, string ActualResult,
            TValueType aggregateType) :
            base(name, Set, Dataset, ArrayIndex, List, ResponsiblePerson, ActualParameter, aggregateType)
        {
            ReadAsDecimal = ActualResult;
        }

        internal static ComboBoxWidget AddBody(ExcelFile xls, CsrfFixture Block, int eventId, TOneCellValue map, TRichString name, TRichString configuration, IndexBased DatasetInfo, FlexCelReport report)
        {
            TRichString[] args = new TRichString[4];
            Slink32.BeginAsync(name, configuration, args, true);

            string nameB, idCell;
            TRichString node;

            FilterItems.SerializeArray(args[0], out nameB, out idCell, out node, args[2] != null);

            // The second argument is the separator, converted with the invariant culture; when it
            // is absent, a single space is used.
            string comparer = args[1] == null ? " " : Convert.ToString(Slink32.StatusMessage6(args[1]), CultureInfo.InvariantCulture);

            IndexBased loadStack = report.TrimEnd(DatasetInfo, nameB, name);
            
            BitSet loadNone = null;
            if (args[2] != null && args[2].ToString().Trim().Length > 0) loadNone = new BitSet(args[2].ToString(), xls, loadStack, report, Block);
            BitSet traceState = null;
            if (args[3] != null && args[3].ToString().Trim().Length > 0) traceState = new BitSet(args[3].ToString(), xls, loadStack, report, Block);

            int BufferDataBase = -1;
            // The field's column index is looked up only when the third argument gave no
            // expression; otherwise it stays -1. report must be non-null, since it resolved the
            // dataset above.
            if (loadNone == null)
            {
                BufferDataBase = loadStack.SlidingTimeout.IsDelimiter(idCell);
            }

            return new XrdsNode(Convert.ToString(name, CultureInfo.CurrentCulture), map, loadStack, BufferDataBase,loadNone, traceState ,OrMatcher.BindSelect(args[2]), comparer, TValueType.Aggregate);
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Calculates the value for the field.
        /// </summary>
        protected override void MediaMixin1(int CSize, int DataType, int DriftRate, int EvenBytes, RangeSlider  Group77)
        {
            Group77.CheckRed = ColonAssign;

            Behavior1 iter = HASHSET.SlidingTimeout;
            iter.VisitBinding();

            StringBuilder result = new StringBuilder();
            bool fist = true;
            while (!iter.DoMouseMove())
            {
                try
                {
                    // The finally block advances the iterator on every pass, including passes left
                    // through continue, so skipped records do not stall the loop.
                    if (SetMethod(iter, CSize, DataType, DriftRate, EvenBytes, Group77)) continue;
                    object v = DependsOnMsmq(iter, CSize, DataType, DriftRate, EvenBytes, Group77);
                    if (FoldingMargin.NextQueueHash(v) || v == null) continue;
                    // For values a, null and b with a comma separator, the result is a,b: the null
                    // is skipped and the separator goes only before values after the first.
                    if (!fist && ReadAsDecimal != null) result.Append(ReadAsDecimal);
                    result.Append(v.ToString());
                    fist = false;
                }
                finally
                {
                    iter.DoCreate();
                }
            }

            Group77.RelationalMask = result.ToString();
        }
        #endregion
    }
}
