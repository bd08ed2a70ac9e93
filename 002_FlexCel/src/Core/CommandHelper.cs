/*
 * Accumulators that fold the cells picked by a conditional aggregate into a TValueAndCount through
 * ClearRules and turn it into the result in FetchPage. CommandHelper sums flagged values and
 * VersionCommand averages them. PortSetting and ReaderTick count entries, and StubConnection keeps
 * the smallest flagged value. PortSetting and ReaderTick can also add a whole block of entries at
 * once, through ParseLong or WriteDelete, when a test on that block passes.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class CommandHelper: ControlFlow
    {
        internal CommandHelper(int Type, TParsedTokenKind OList, TFunctionAndCache Stack)
            :
            base(Type, OList, Stack)
        {

        }

        /// <summary>
        /// Adds Val only when ToN is set, so values that are not flagged are skipped, and Count is
        /// left as it is.
        /// </summary>
        protected override void ClearRules(double Val, bool ToN, ref TValueAndCount Op)
        {
            if (ToN) Op.Value += Val;
        }

        /// <summary>
        /// Does nothing, so a block reported here leaves the sum unchanged.
        /// </summary>
        protected override void ParseLong(long LeftCount, long FirstCount, ref TValueAndCount Op, SpecBaseBase Arr)
        {

        }
        protected override object FetchPage(TValueAndCount Op)
        {
            return Op.Value;
        }

    }
    internal class PortSetting : ControlFlow
    {
        internal PortSetting(TParsedTokenKind OList, TFunctionAndCache Stack)
            :
            base(2, OList, Stack)
        {
        }

        /// <summary>
        /// Ignores Val and ToN: each call only raises the Count of Operation by one.
        /// </summary>
        protected override void ClearRules(double Val, bool ToN, ref TValueAndCount Op)
        {
            TValueAndCount Operation = Op;
            Operation.Count += 1;
        }

        protected override void ParseLong(long LeftCount, long FirstCount, ref TValueAndCount Op, SpecBaseBase Arr)
        {
            // DataConsumer(null) asks whether the criterion in Arr accepts an empty value, and
            // only then is the block counted, with FirstCount - LeftCount entries; for example,
            // FirstCount 10 and LeftCount 4 add 6.
            if (Arr.DataConsumer(null))
            {
                TValueAndCount Operation = Op;
                Operation.Count += (FirstCount - LeftCount);
            }
        }

        protected override object FetchPage(TValueAndCount Op)
        {
            return (double)Op.Count;
        }
    }
    internal class VersionCommand : BsonInfo
    {
        internal VersionCommand(int OtherIndex, TParsedTokenKind OList, TFunctionAndCache Stack)
            :
            base(OtherIndex, OList, Stack, 1)
        {

        }

        /// <summary>
        /// Keeps both the running sum and how many flagged values went into it, so that FetchPage
        /// can divide one by the other.
        /// </summary>
        protected override void ClearRules(double Val, bool ToN, ref TValueAndCount Op)
        {
            if (ToN)
            {
                Op.Value += Val;
                TValueAndCount Operation = Op;
                Operation.Count += 1;
            }
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref TValueAndCount Owner, int ID, int Location, ObservedChange HideApp)
        {

        }


        protected override object FetchPage(TValueAndCount Op)
        {
            // With nothing counted it returns the divide-by-zero error instead of dividing;
            // otherwise, for example, Value 12 and Count 3 give 4.
            if (Op.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Op.Value / Op.Count;
        }
    }
    internal class ReaderTick : BsonInfo
    {
        internal ReaderTick(int OtherIndex, TParsedTokenKind OList, TFunctionAndCache Stack)
            :
            base(OtherIndex, OList, Stack, 0)
        {

        }

        protected override void ClearRules(double Val, bool ToN, ref TValueAndCount Op)
        {
            TValueAndCount Operation = Op;
            Operation.Count+= 1;
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref TValueAndCount Owner, int ID, int Location, ObservedChange HideApp)
        {
            // When Iterator accepts the block, its size Threshold - MyAccNumber is added in one
            // step, for example 100 and 40 add 60.
            if (Iterator(HideApp, null, ID, Location))
            {
                TValueAndCount Operation = Owner;
                Operation.Count += (Threshold - MyAccNumber);
            }
        }

        protected override object FetchPage(TValueAndCount Op)
        {
            return (double)Op.Count;
        }


    }   
    internal class StubConnection: BsonInfo
    {
        internal StubConnection(int OtherIndex, TParsedTokenKind OList, TFunctionAndCache Stack):
            base(OtherIndex,OList, Stack, 1)
        {

        }

        /// <summary>
        /// A Count of 0 means no flagged value has been kept yet, so the first one is taken
        /// whatever its size, and after that only a smaller value replaces it. For example, the
        /// values 5, 3 and 8 leave 3, with Count staying 1.
        /// </summary>
        protected override void ClearRules(double Val, bool ToN, ref TValueAndCount Op)
        {
            if (ToN)
            {
                if (Val < Op.Value || Op.Count == 0)
                {
                    Op.Value = Val;
                    Op.Count = 1;
                }
            }
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref TValueAndCount Owner, int ID, int Location, ObservedChange HideApp)
        {

        }

        protected override object FetchPage(TValueAndCount Op)
        {
            // When no value was ever flagged, this is whatever Value held at the start.
            return Op.Value;
        }


    }
}
