using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class CommandHelper: ControlFlow
    {
        internal CommandHelper(int Type, SortHelpers OList, ArrayWrapper Stack)
            :
            base(Type, OList, Stack)
        {

        }

        protected override void BuildStatement(double Val, bool ToN, ref AllUsersReader Op)
        {
            // Only numeric cells add to the sum; text and blanks are ignored.
            if (ToN) Op.KeyFinder += Val;
        }

        protected override void ParseLong(long LeftCount, long FirstCount, ref AllUsersReader Op, MongoQueryable Arr)
        {

        }
        protected override object ThisIsHome(AllUsersReader Op)
        {
            return Op.KeyFinder;
        }

    }
    internal class PortSetting : ControlFlow
    {
        internal PortSetting(SortHelpers OList, ArrayWrapper Stack)
            :
            base(2, OList, Stack)
        {
        }

        protected override void BuildStatement(double Val, bool ToN, ref AllUsersReader Op)
        {
            AllUsersReader Operation = Op;
            Operation.CatchBlocks += 1;
        }

        protected override void ParseLong(long LeftCount, long FirstCount, ref AllUsersReader Op, MongoQueryable Arr)
        {
            // Cells never visited are empty, and they are counted only when the criterion accepts
            // an empty value.
            if (Arr.DataConsumer(null))
            {
                AllUsersReader Operation = Op;
                Operation.CatchBlocks += (FirstCount - LeftCount);
            }
        }

        protected override object ThisIsHome(AllUsersReader Op)
        {
            return (double)Op.CatchBlocks;
        }
    }
    internal class VersionCommand : SomethingA
    {
        internal VersionCommand(int OtherIndex, SortHelpers OList, ArrayWrapper Stack)
            :
            base(OtherIndex, OList, Stack, 1)
        {

        }

        protected override void BuildStatement(double Val, bool ToN, ref AllUsersReader Op)
        {
            if (ToN)
            {
                Op.KeyFinder += Val;
                AllUsersReader Operation = Op;
                Operation.CatchBlocks += 1;
            }
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref AllUsersReader Owner, int ID, int Location, OutputTarget HideApp)
        {

        }


        protected override object ThisIsHome(AllUsersReader Op)
        {
            // No numeric match leaves nothing to divide by, so the result is #DIV/0!.
            if (Op.CatchBlocks <= 0) return TFlxFormulaErrorValue.ErrDiv0;
            // Sum and count grow together, so the result is the mean of matching numeric cells
            // only.
            return Op.KeyFinder / Op.CatchBlocks;
        }
    }
    internal class ReaderTick : SomethingA
    {
        internal ReaderTick(int OtherIndex, SortHelpers OList, ArrayWrapper Stack)
            :
            base(OtherIndex, OList, Stack, 0)
        {

        }

        protected override void BuildStatement(double Val, bool ToN, ref AllUsersReader Op)
        {
            AllUsersReader Operation = Op;
            Operation.CatchBlocks+= 1;
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref AllUsersReader Owner, int ID, int Location, OutputTarget HideApp)
        {
            // Cells never visited are empty. The difference Threshold - MyAccNumber is added only
            // when the criteria accept an empty cell.
            if (Iterator(HideApp, null, ID, Location))
            {
                AllUsersReader Operation = Owner;
                Operation.CatchBlocks += (Threshold - MyAccNumber);
            }
        }

        protected override object ThisIsHome(AllUsersReader Op)
        {
            return (double)Op.CatchBlocks;
        }


    }   
    internal class StubConnection: SomethingA
    {
        internal StubConnection(int OtherIndex, SortHelpers OList, ArrayWrapper Stack):
            base(OtherIndex,OList, Stack, 1)
        {

        }

        protected override void BuildStatement(double Val, bool ToN, ref AllUsersReader Op)
        {
            if (ToN)
            {
                // CatchBlocks == 0 means no number has been seen yet, so the first numeric match
                // seeds the minimum even when it is above the starting value.
                if (Val < Op.KeyFinder || Op.CatchBlocks == 0)
                {
                    Op.KeyFinder = Val;
                    Op.CatchBlocks = 1;
                }
            }
        }
        protected override void WriteDelete(long MyAccNumber, long Threshold, ref AllUsersReader Owner, int ID, int Location, OutputTarget HideApp)
        {

        }

        protected override object ThisIsHome(AllUsersReader Op)
        {
            return Op.KeyFinder;
        }


    }
}
