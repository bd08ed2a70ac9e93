/*
 * Implements two binary reference operators that combine two lists of cell ranges through one
 * shared evaluation path. InsertCommand reads both operands as range lists in ReadResolution and
 * passes them to the subclass's DetokenizeUrl. Evaluate then either aggregates the resulting
 * reference or passes an error through. StockResponses pairs every range of one operand with every
 * range of the other and keeps each overlap. SearchPanel folds all ranges of both operands into
 * one enclosing range. A null or error produced while combining comes out of Evaluate as an error
 * value.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal abstract class InsertCommand : PoiInfo
    {
        internal InsertCommand():base(2)
        {
        }

        /// <summary>
        /// Resolves the operator to a reference and aggregates its cells through Duration. A
        /// TCellRef carries the values that HelpActions fills in from the workbook, sheet name,
        /// sheet index, start row and start column, in that order. Every range must belong to the
        /// workbook of the formula's own context, otherwise the result is #REF!.
        /// </summary>
        internal override object Evaluate(TParsedTokenList WriteConcern, TFormulaCellContext Int16Property, TRangeAggregator Duration, TEvalState ZoomOut, TEvaluationId Categories)
        {
            object ret = ReadResolution(WriteConcern, Int16Property, ZoomOut, Categories);
            // Errors found while resolving, such as #NULL! for an empty intersection, are returned
            // unchanged.
            if (ret is TFlxFormulaErrorValue) return ret;

            // for a range
            var retfr = ret as TCellRef[];
            if (retfr != null)
            {
                if (!ReferenceEquals(Int16Property.Workbook, retfr[0].Defaulto) || !ReferenceEquals(retfr[0].Defaulto, retfr[1].Defaulto))
                    return TFlxFormulaErrorValue.ErrRef;

                return Duration.OnFailed(Int16Property, retfr[0].CopyUnknownId, retfr[0].FireMethod, retfr[0].FireMethod, retfr[0].GetterRole, retfr[0].Scrollable, retfr[1].GetterRole, retfr[1].Scrollable, ZoomOut, Categories);
            }

            // For a spill in a range
            var tr = ret as PartialFilter;
            if (tr != null)
            {
                object result = null;
                // Several ranges: each one is aggregated separately and merged into result with
                // BlobEquals, which also receives the 1904 date flag. The error check runs before
                // each merge, so an error stops the loop at the next range, and an error from the
                // last merge is returned as the result.
                for (int i = 0; i < tr.Length; i++)
                {
                    if (result is TFlxFormulaErrorValue) return result;
                    retfr = tr[i];
                    if (!ReferenceEquals(Int16Property.Workbook, retfr[0].Defaulto) || !ReferenceEquals(retfr[0].Defaulto, retfr[1].Defaulto))
                        return TFlxFormulaErrorValue.ErrRef;
                    result = Duration.BlobEquals(result, Duration.OnFailed(Int16Property, retfr[0].CopyUnknownId, retfr[0].FireMethod, retfr[1].FireMethod, retfr[0].GetterRole, retfr[0].Scrollable, retfr[1].GetterRole, retfr[1].Scrollable, ZoomOut, Categories), Int16Property.Dates1904);
                }
                return result;
            }
            
            // Anything else ends here as #REF!, including the null that SearchPanel returns when
            // two ranges are on different sheets.
            return TFlxFormulaErrorValue.ErrRef;
        }

        /// <summary>
        /// Reads the two operands in order, each as a PartialFilter of ranges, and combines them
        /// with DetokenizeUrl. GetErrorNumber signals success with 255 cast to the error type; any
        /// other value is an error and is returned at once.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList TextSnapshot, TFormulaCellContext MethodDefSig, TEvalState IsDefaultPort, TEvaluationId PrivateSetter)
        {
            PartialFilter Sub1 = null;
            object[,] Sub1CopyVisibleCells = null;

            var res = GetErrorNumber(TextSnapshot, MethodDefSig, IsDefaultPort, PrivateSetter, out Sub1, out Sub1CopyVisibleCells, TFlxFormulaErrorValue.ErrValue, false, true, true);
            if (res != (TFlxFormulaErrorValue)255) return res;

            PartialFilter Sub2 = null;
            res = GetErrorNumber(TextSnapshot, MethodDefSig, IsDefaultPort, PrivateSetter, out Sub2, out Sub1CopyVisibleCells, TFlxFormulaErrorValue.ErrValue, false, true, true);
            if (res != (TFlxFormulaErrorValue)255) return res;

            return DetokenizeUrl(Sub1, Sub2);
        }

        /// <summary>
        /// Returns a TCellRef pair, a PartialFilter, an error value or null; Evaluate handles each
        /// of these.
        /// </summary>
        protected abstract object DetokenizeUrl(PartialFilter IsSpecialCss, PartialFilter Cancelled);

    }

    /// <summary>
    /// Intersection operator: the result is the overlap of every range in the first operand with
    /// every range in the second.
    /// </summary>
    internal class StockResponses : InsertCommand
    {
        #region Singleton 
        internal static readonly StockResponses BuildInEvents = new StockResponses();
		
        private StockResponses(){}
        #endregion Singleton 

        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.NullableRoleId; }
        }

        /// <summary>
        /// Tries every pair and keeps each non-empty overlap. No overlap gives #NULL!, exactly one
        /// overlap is returned as a bare TCellRef pair, and more overlaps are wrapped in a
        /// PartialFilter. For example, two ranges against one range that overlaps both give a
        /// two-element PartialFilter.
        /// </summary>
        protected override object DetokenizeUrl(PartialFilter SmtpUserName, PartialFilter Maximize)
        {
            var lizt = new System.Collections.Generic.List<TCellRef[]>();
            for (int i = 0; i < SmtpUserName.Length; i++)
                for (int j = 0; j < Maximize.Length; j++)
                {
                    var uint16 = ToUInt16(SmtpUserName[i], Maximize[j]);
                    if (uint16 != null) lizt.Add(uint16);
                }
            if (lizt.Count == 0) return TFlxFormulaErrorValue.ErrNull;
            if (lizt.Count == 1) return lizt[0];

            return new PartialFilter(lizt);
        }


        /// <summary>
        /// Returns the overlap of two ranges, or null when they differ in sheet index or sheet name
        /// or do not overlap. The corners of each range may come in either order, so each range is
        /// first normalized with Min/Max. The overlap then runs from the larger low bound to the
        /// smaller high bound. Example with GetterRole: 5 and 1 against 3 and 8 normalize to 1..5
        /// and 3..8, giving low max(1,3)=3 and high min(5,8)=5.
        /// </summary>
        protected static TCellRef[] ToUInt16(TCellRef[] WriterSettings, TCellRef[] RemoveMethod)
        {
            if (WriterSettings[0].FireMethod != WriterSettings[1].FireMethod) return null;
            if (RemoveMethod[0].FireMethod != WriterSettings[1].FireMethod) return null;
            if (WriterSettings[0].FireMethod != RemoveMethod[0].FireMethod) return null;

            if (WriterSettings[0].CopyUnknownId != WriterSettings[1].CopyUnknownId) return null;
            if (RemoveMethod[0].CopyUnknownId != WriterSettings[1].CopyUnknownId) return null;
            if (WriterSettings[0].CopyUnknownId != RemoveMethod[0].CopyUnknownId) return null;

            var outs = new TCellRef[] {new TCellRef(WriterSettings[0].Defaulto, WriterSettings[0].CopyUnknownId, WriterSettings[0].FireMethod, 
                               Math.Max( Math.Min(WriterSettings[0].GetterRole, WriterSettings[1].GetterRole), Math.Min(RemoveMethod[0].GetterRole, RemoveMethod[1].GetterRole)),
                               Math.Max( Math.Min(WriterSettings[0].Scrollable, WriterSettings[1].Scrollable), Math.Min(RemoveMethod[0].Scrollable, RemoveMethod[1].Scrollable))),
                               
                               new TCellRef(WriterSettings[0].Defaulto, WriterSettings[0].CopyUnknownId, WriterSettings[0].FireMethod, 
                               Math.Min( Math.Max(WriterSettings[0].GetterRole, WriterSettings[1].GetterRole), Math.Max(RemoveMethod[0].GetterRole, RemoveMethod[1].GetterRole)),
                               Math.Min( Math.Max(WriterSettings[0].Scrollable, WriterSettings[1].Scrollable), Math.Max(RemoveMethod[0].Scrollable, RemoveMethod[1].Scrollable)))};

            // A low bound above the high bound means no overlap, e.g. 1..2 against 4..6 gives low
            // 4 and high 2.
            if (outs[0].Scrollable > outs[1].Scrollable || outs[0].GetterRole > outs[1].GetterRole)
                return null;

            return outs;
        }

    }

    /// <summary>
    /// Range operator: the result is the smallest single range that encloses every range of both
    /// operands.
    /// </summary>
    internal class SearchPanel : InsertCommand
    {
        #region Singleton 
        internal static readonly SearchPanel CurSizeSize = new SearchPanel();
		
        private SearchPanel(){}
        #endregion Singleton 

        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.Undefined; }
        }

        /// <summary>
        /// Folds the ranges left to right, starting from the first range of the first operand. Once
        /// MemberLookup returns null, every later step also returns null. So a single range on
        /// another sheet makes the whole result null, which Evaluate turns into #REF!.
        /// </summary>
        protected override object DetokenizeUrl(PartialFilter TimeFormatDays, PartialFilter EmptyGuid)
        {
            var ret = TimeFormatDays[0];
            for (int i = 1; i < TimeFormatDays.Length; i++)
                ret = MemberLookup(ret, TimeFormatDays[i]);

            for (int i = 0; i < EmptyGuid.Length; i++)
                ret = MemberLookup(ret, EmptyGuid[i]);

            return ret;
        }

        /// <summary>
        /// Returns the bounding range of two ranges on the same sheet: the minimum of all four low
        /// corners and the maximum of all four high ones. For example, GetterRole 1..2 and 5..6
        /// give 1..6, which includes the gap between them. A null argument or a sheet mismatch
        /// gives null.
        /// </summary>
        protected static TCellRef[] MemberLookup(TCellRef[] MapValue, TCellRef[] OriginalObject)
        {
            if (MapValue == null || OriginalObject == null)
                return null;

            if (MapValue[0].FireMethod != MapValue[1].FireMethod) return null;
            if (OriginalObject[0].FireMethod != MapValue[1].FireMethod) return null;
            if (MapValue[0].FireMethod != OriginalObject[0].FireMethod) return null;

            if (MapValue[0].CopyUnknownId != MapValue[1].CopyUnknownId) return null;
            if (OriginalObject[0].CopyUnknownId != MapValue[1].CopyUnknownId) return null;
            if (MapValue[0].CopyUnknownId != OriginalObject[0].CopyUnknownId) return null;

            var outs = new TCellRef[] { new TCellRef(MapValue[0].Defaulto, MapValue[0].CopyUnknownId, MapValue[0].FireMethod,
                                   Math.Min( Math.Min(MapValue[0].GetterRole, MapValue[1].GetterRole), Math.Min(OriginalObject[0].GetterRole, OriginalObject[1].GetterRole)),
                                   Math.Min( Math.Min(MapValue[0].Scrollable, MapValue[1].Scrollable), Math.Min(OriginalObject[0].Scrollable, OriginalObject[1].Scrollable))),
                               
                               new TCellRef(MapValue[0].Defaulto, MapValue[0].CopyUnknownId, MapValue[0].FireMethod,
                                   Math.Max( Math.Max(MapValue[0].GetterRole, MapValue[1].GetterRole), Math.Max(OriginalObject[0].GetterRole, OriginalObject[1].GetterRole)),
                                   Math.Max( Math.Max(MapValue[0].Scrollable, MapValue[1].Scrollable), Math.Max(OriginalObject[0].Scrollable, OriginalObject[1].Scrollable)))};

            if (outs[0].Scrollable > outs[1].Scrollable || outs[0].GetterRole > outs[1].GetterRole)
                return null;

            return outs;
        }

    }
}
