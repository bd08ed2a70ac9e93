/*
 * Holds one positioning record: a kind in VariableRefA and two Int16 offsets. TypeAttribute maps
 * the kind to 0, 6, 8 or 10 and raises an internal error for any other kind. PathCombine moves
 * item 0 relative to the item at ToFormat, using this record and another one.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal struct RatPack

    {

        public static RatPack IncrementRole;
        public BuildsSample VariableRefA;

        public Int16 FnDo16;
        public Int16 IntProperty1;
        public ushort UserBinPath;
        internal int TypeAttribute()
        {
            switch (VariableRefA)
            {
                case BuildsSample.Keyvals:
                    return 0;
                case BuildsSample.ProjectFiles:
                    return 6;
                case BuildsSample.DefaultLocale:
                    return 8;
                case BuildsSample.KeyStore:
                    return 10;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1;
            }
        }


        internal void PathCombine(RatPack DefaultTimeout, MatcherHelpers BestFriend, double Relevant, double Preferred, int ToFormat)
        {
            // If either record is of kind Keyvals, nothing is moved.
            if (VariableRefA == BuildsSample.Keyvals || DefaultTimeout.VariableRefA == BuildsSample.Keyvals) { return; }

            Wrapper3 basePlacement = BestFriend.DownloadItem(ToFormat);
            Wrapper3 current = BestFriend.DownloadItem(0);
            // Each axis is the base value minus the gap adjusted by both records' offsets. For
            // example, base 100, Relevant 5, own FnDo16 2 and other FnDo16 3 give 100 - (5 - 2 +
            // 3) = 94.
            current.TotalBytes = basePlacement.TotalBytes - (Relevant - FnDo16 + DefaultTimeout.FnDo16);
            current.TimeRemaining = basePlacement.TimeRemaining - (Preferred - IntProperty1 + DefaultTimeout.IntProperty1);
            BestFriend.Accepts(0, current);
        }
    }




}
