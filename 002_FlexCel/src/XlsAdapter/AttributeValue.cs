/*
 * Extends NancyCookie with an optional ValueTypes object, SpecialOpCode, and hands most steps to
 * it after the base class has run: writing, size measuring, range adjustment and string
 * replacement. Creation, copying and teardown also pass the object to the Matchers hooks
 * NeverFloating and PathPredicates, when those are set. Copying through FindKey builds a new
 * ValueTypes for the copy and attaches it with WriteLabelList. WriteLabelList is also where
 * Matchers.SliceOffset is raised to at least the attached FakeEvents. The RefundStatus-only
 * properties reach into that subtype and fall back to defaults for any other or null
 * SpecialOpCode.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter
{
    internal class AttributeValue : NancyCookie
    {
        #region Variables
        /// <summary>
        /// May be null. Every member that uses it checks for null first, so without one the object
        /// acts like its base, except for the valueAlign and CreateRSA results.
        /// </summary>
        internal ValueTypes SpecialOpCode;
        #endregion

        #region Constructors
        internal AttributeValue(UriElement element, BoundedCache arglist, HintAttribute runtimeEnv, SomeRegistry ctx)
            :base(element, arglist, runtimeEnv, ctx)
        {
            TestInt64RefId();
        }

        /// <summary>
        /// Passes this object to NeverFloating.ArrayConstant when that hook is set. Both
        /// constructors and FindKey call it, so copies are reported the same way as new objects.
        /// </summary>
        private void TestInt64RefId()
        {
            if (Matchers.NeverFloating != null)
            {
                Matchers.NeverFloating.ArrayConstant(this);
            }
        }

        /// <summary>
        /// Builds its element from the fixed values 0, 0xf011 and 0, and resets Narrowing to 0
        /// after the base constructor has run.
        /// </summary>
        internal AttributeValue(BoundedCache table, HintAttribute hintAttribute, SomeRegistry context)
            :base(new UriElement(0, 0xf011, 0), table, hintAttribute, context)
        {
            Narrowing = 0;

            TestInt64RefId();
        }
        #endregion

        /// <summary>
        /// Base teardown runs first, then each hook that is set is told, NeverFloating before
        /// PathPredicates.
        /// </summary>
        internal override void GetLastLine1()
        {
            base.GetLastLine1();
            if (Matchers.NeverFloating != null)
            {
                Matchers.NeverFloating.IntValueConst(this);
            }
            if (Matchers.PathPredicates != null)
            {
                Matchers.PathPredicates.RunGateCount(this);
            }
        }

        #region Methods
        /// <summary>
        /// The base copy is cast back, so the base must produce an AttributeValue. The copy's
        /// ValueTypes comes from GetUsing with this object's SpecialOpCode and style. FakeEvents is
        /// zeroed before WriteLabelList, so the copy starts with no count and does not raise
        /// Matchers.SliceOffset unless that is below zero. MatchIndexer then updates
        /// expected.SliceOffset by reference, and DoSend passes the new position last.
        /// </summary>
        protected override Quoted FindKey(int newLine, int oldLine, HintAttribute expected, BoundedCache table, FakePolicy3 style)
        {
            AttributeValue res = (AttributeValue)base.FindKey(newLine, oldLine, expected, table, style);
 
            res.TestInt64RefId();

            ValueTypes rstyle = ValueTypes.GetUsing(SpecialOpCode, style);
            rstyle.FakeEvents = 0;
            res.WriteLabelList(rstyle, true);

            res.SpecialOpCode.MatchIndexer(ref expected.SliceOffset);
            res.DoSend(newLine, oldLine, style);

            return res;
        }

        internal override void WriteConstant(JReMatcher writer, CompletionData row, LeafCobol0 items)
        {
            base.WriteConstant(writer, row, items);
            // The offset is read after the base write, so GetPrime gets only what SpecialOpCode
            // wrote. For example, 120 before and 150 after gives 30, or 0 when nothing is
            // attached. The checked casts throw OverflowException instead of wrapping.
            var prevOffset = checked((int)writer.VerticalRuler);

            if (SpecialOpCode != null)
            {
                row = CalcMD5(row);
                SpecialOpCode.InvocableRule(writer, row);
            }


            items.GetPrime(checked((int) (writer.VerticalRuler - prevOffset)));

        }


        /// <summary>
        /// Acts only for a RefundStatus whose CurrentBlock is ListBox. In that case it sets
        /// OriginalStart from a CsvColumn built with row.ShopVerb and marks WhereKeyword; any other
        /// row is returned untouched.
        /// </summary>
        private CompletionData CalcMD5(CompletionData row)
        {
            if (SpecialOpCode is RefundStatus && ((RefundStatus)SpecialOpCode).CurrentBlock == TObjectType.ListBox)
            {
                TClientAnchor text = ReplaceBanner.ParseUnicode<EmptyExpr>().PlaceOnNewLine();
                row.OriginalStart = text.CacheLongTime(new CsvColumn(1, 1, 100, row.ShopVerb));
                row.WhereKeyword = true;
            }
            return row;
        }

        /// <summary>
        /// Sets result to DefaultSigSize in every case, and returns true only when the base check
        /// passes and no SpecialOpCode is attached.
        /// </summary>
        internal override bool CreateRSA(ref Model5 result)
        {
            result = Model5.DefaultSigSize;

            return base.GetPinvokeMap() && SpecialOpCode == null;
        }
        internal override void KeyDown6(ExcelFile xls, ref int maxColWidth, ref int maxColLen, ref int valueAlign, LeafCobol0 items, int skipRows, int skipCols)
        {
            base.KeyDown6(xls, ref maxColWidth, ref maxColLen, ref valueAlign, items, skipRows, skipCols);
            if (SpecialOpCode != null)
            {
                // Adds the size SpecialOpCode reports for xls. The addition is checked, so an
                // overflow throws.
                maxColLen = checked(maxColLen + (int)SpecialOpCode.AllTaskGroups(xls));
            }
            // Overwrites whatever the base set, with or without SpecialOpCode.
            valueAlign = 236;
        }
        /// <summary>
        /// Null is assigned too, which detaches the current object. Matchers.SliceOffset only
        /// grows: at 3 with FakeEvents 5 it becomes 5, and with FakeEvents 2 it stays 3.
        /// PathPredicates is told only when ProcessWrite returns DefaultSigSize.
        /// </summary>
        internal override void WriteLabelList(ValueTypes rstyle, bool force)
        {
            SpecialOpCode = rstyle;

            if (SpecialOpCode != null)
            {
                if (SpecialOpCode.FakeEvents > Matchers.SliceOffset)
                {
                    Matchers.SliceOffset = SpecialOpCode.FakeEvents;
                }
                if (Matchers.PathPredicates != null && rstyle.ProcessWrite() == Model5.DefaultSigSize)
                {
                    Matchers.PathPredicates.IsWhiteSpace(this, force);
                }
            }
        }
        internal void DoSend(int top, int left, FakePolicy3 rstyle)
        {
            if (SpecialOpCode != null)
            {
                SpecialOpCode.HasMarshalInfo(top, left, rstyle);
            }
        }
        internal override void GetCaretLine(TXlsCellRange r, int horizontalOffset, int verticalOffset, FakePolicy3 rstyle, bool useVisiblePartOnly)
        {
            base.GetCaretLine(r, horizontalOffset, verticalOffset, rstyle, useVisiblePartOnly);
            if (SpecialOpCode != null)
            {
                SpecialOpCode.GetProcessID(r, horizontalOffset, verticalOffset, rstyle);
            }

        }
        internal override void TestBeginArray(TXlsCellRange r, int horizontalOffset, int verticalOffset, FakePolicy3 rstyle)
        {
            base.TestBeginArray(r, horizontalOffset, verticalOffset, rstyle);
            if (SpecialOpCode != null)
            {
                SpecialOpCode.BluePng(r, horizontalOffset, verticalOffset, rstyle);
            }
        }

        internal override void DoCallback(string nextSbItem, string regionInternal)
        {
            base.DoCallback(nextSbItem, regionInternal);
            if (SpecialOpCode != null)
            {
                SpecialOpCode.Errmsg(nextSbItem, regionInternal);
            }
        }

        /// <summary>
        /// With nothing attached the answer is true; otherwise HandleSee on SpecialOpCode decides.
        /// </summary>
        internal override bool PushInstance()
        {
            if (SpecialOpCode == null) return true;
            return SpecialOpCode.HandleSee();
        }
        #endregion

        /// <summary>
        /// Gives FakeEvents of the attached object, or 0 when none is attached.
        /// </summary>
        internal int SkipFinally
        {
            get
            {
                if (SpecialOpCode != null) return SpecialOpCode.FakeEvents;
                return 0;
            }
        }


        #region MergeFrameworkEditor
        /// <summary>
        /// Has meaning only for a RefundStatus. For any other or null value it reads false, and
        /// writes are dropped.
        /// </summary>
        internal bool FalseExpr
        {
            get
            {
                if (!(SpecialOpCode is RefundStatus))
                {
                    return false;
                }
                return ((RefundStatus)SpecialOpCode).TestSkip();
            }
            set
            {

                if (!(SpecialOpCode is RefundStatus)) return;
                ((RefundStatus)SpecialOpCode).TestIndexer(value);
            }
        }

        /// <summary>
        /// Same RefundStatus rule: it reads 0 otherwise, and writes are ignored.
        /// </summary>
        internal int Calendarname
        {
            get
            {
                if (!(SpecialOpCode is RefundStatus))
                {
                    return 0;
                }
                return ((RefundStatus)SpecialOpCode).FindNullByte();
            }
            set
            {

                if (!(SpecialOpCode is RefundStatus)) return;
                ((RefundStatus)SpecialOpCode).ToLinkedList(value);
            }
        }


        #endregion

    }

}
