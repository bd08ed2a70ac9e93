/*
 * Carries, in TSaveData, the state that record saving passes along: palette, border list, workbook
 * globals, BIFF version, excluded records, a chart flag and error options. It also declares
 * TBaseRecord, whose subclasses copy themselves, report their sizes and id, and write themselves
 * through an IXlsStreamWriter with that data. TContinueRecord chains continuation records one
 * after another.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct TSaveData
    {
        internal IFlexCelPalette AdditionMask;
        internal TSheet Placemark;
        internal TBorderList SetCount;
        internal TWorkbookGlobals EndXPos;
        internal bool BodyResult;
        internal TExcludedRecords TooBusy;
        internal TXlsBiffVersion TheFactory;
        /// <summary>
        /// Kept private and read only through ThrowOnTooManyPageBreaks.
        /// </summary>
        private readonly TExcelFileErrorActions ColumnJobGroup;
        internal double SawLeadingZero;
        internal bool ReadIndex;
        internal int[] FileContents;
        internal int[] TheTuple;

        internal TSaveData(IFlexCelPalette mask, TBorderList called,
            TWorkbookGlobals context, TXlsBiffVersion bse,
            TExcelFileErrorActions itemID)
        {
            AdditionMask = mask;
            SetCount = called;
            EndXPos = context;
            TooBusy = TExcludedRecords.None;
            BodyResult = false;
            TheFactory = bse;
            ColumnJobGroup = itemID;
            FileContents = null;
            TheTuple = new int[1]; //Must at least have one element to place the right shared string id in this position in all cases (not only formulas)
            SawLeadingZero = 0;
            ReadIndex = false;
            Placemark = null;
        }

        /// <summary>
        /// Same as the first constructor, then sets the excluded records and the chart flag, which
        /// the first constructor leaves at None and false.
        /// </summary>
        internal TSaveData(IFlexCelPalette m,TBorderList uk,
            TWorkbookGlobals i,TXlsBiffVersion v,
            TExcelFileErrorActions a, TExcludedRecords r,
            bool isChart)
            : this(m, uk, i, v, a)
        {
            TooBusy = r;
            BodyResult = isChart;
        }

        internal bool ThrowOnTooManyPageBreaks
        {
            get
            {
                return ((ColumnJobGroup & TExcelFileErrorActions.ErrorOnTooManyPageBreaks) != 0);
            }
         }

        internal ushort WriteRID(int anInt)
        {
            // A negative value gives 0 and zero gives 15. A positive value is offset by the
            // globals' StrRun and by TheTuple[0]; for example, 3 with StrRun 20 and TheTuple[0] 1
            // gives 24. The checked cast throws OverflowException when the sum passes 65535.
            return checked((ushort)(anInt >= 0? (anInt == 0 ? 15 : (anInt + EndXPos.Settings.StrRun + TheTuple[0])) : 0));
        }
    }

    internal abstract class TBaseRecord
    {
        protected abstract TBaseRecord DoCopy(TCopyContext copyFrom);
        internal abstract void SaveToStream(IXlsStreamWriter v, TSaveData data, int id);
        internal abstract int TotalStreamSize();
        internal abstract int TotalDataSize();
        internal abstract int RecordId { get; }

        internal static TBaseRecord CopyOrNull(TBaseRecord op, TCopyContext copyFrom)
        {
            // Lets callers copy an optional record without a null check; a null record copies to
            // null.
            return (op == null) ? null : op.DoCopy(copyFrom);
        }

        /// <summary>
        /// Records that keep this default write nothing to a Pocket Excel stream.
        /// </summary>
        internal virtual void SaveToPxl(TPxlStream r, int fargTuple, TPxlSaveData conn)
        {
        }
        internal virtual bool ObjectsEquals
        {
            get { return false; }
        }
        protected TBaseRecord() { }
    }

    internal class TContinueRecord : TXlsRecord
    {
        internal TContinueRecord(int sz, byte[] dbg, TContinueRecord prv)
            : base(sz, dbg, prv) { }

        /// <summary>
        /// Attaches the next continuation; a record that already has one reports an internal error,
        /// so each record can be linked only once.
        /// </summary>
        internal void MinusEq(TContinueRecord clone)
        {
            if (NextContinue != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            NextContinue = clone;
        }
    }
}
