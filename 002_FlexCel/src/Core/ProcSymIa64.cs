/*
 * A comparer that holds one bool and compares it with boxed bool values. Any non-bool argument
 * returns false and is treated as no match.
 */
namespace FlexCel.Core
{
	#region Uisngs

    using System;

	#endregion

    internal class ProcSymIa64: IntIComparer
    {
        private readonly bool ReadBatchSize;
        internal ProcSymIa64(DatasSym32 WhenEmpty, int AreSame, bool DataDirectory) : base(WhenEmpty, AreSame)
        {
            ReadBatchSize = DataDirectory;
        }

        internal override bool MultiModules(object ScheduledItems, ref int GroupType)
        {
            if (ScheduledItems is bool)
            {
                // GroupType is written only for bool input. It follows bool.CompareTo, where false
                // sorts before true: a stored true against false gives 1.
                GroupType = ReadBatchSize.CompareTo((bool)ScheduledItems);
                return true;
            }
            return false;
        }

        internal override bool GetContentNode(object IsReachable)
        {
            if (IsReachable is bool)
            {
                return ReadBatchSize.CompareTo((bool)IsReachable) == 0;
            }
            return false;
        }
    }
}
