/*
 * Holds one IntPoint whose CapturedName holds the colors and whose Trashcan holds the value
 * entries of a color-scale conditional format. ChangeData fills it from a format definition, and
 * CreateEventB writes it back into a rule's definition. AmIHealthyFork returns a copy with an
 * IntPoint built by GenericType. Equality and hashing depend only on that IntPoint.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ManyTypRef
    {
        public IntPoint FHasInlAsm;

        public ManyTypRef()
        {
            FHasInlAsm = new IntPoint();
        }

        internal static ManyTypRef ChangeData(ExcelFile LastReading, TConditionalFormatDef UseExplict)
        {
            ManyTypRef Result = new ManyTypRef();

            TConditionalFormatDefColorScale Df = UseExplict as TConditionalFormatDefColorScale;
            // Any definition that is not a color scale yields an object holding a freshly
            // constructed, unfilled IntPoint.
            if (Df == null) return Result;

            Result.FHasInlAsm.CapturedName.CopyFrom(Df.ValuesAndColors.Colors);
            Result.FHasInlAsm.Trashcan.PrintInteger(LastReading, Df.ValuesAndColors.Values, true);


            return Result;
        }
        
        /// <summary>
        /// Returns a copy, because the object can be shared.
        /// </summary>
        public ManyTypRef AmIHealthyFork(HorzJoinRec GetIsSpecified)
        {
            // MemberwiseClone copies the FHasInlAsm reference, so the field is reassigned with
            // GenericType's result built from GetIsSpecified.
            ManyTypRef Result = (ManyTypRef)MemberwiseClone();
            Result.FHasInlAsm = this.FHasInlAsm.GenericType(GetIsSpecified);
            return Result;
        }

        public override bool Equals(object Obj)
        {
            ManyTypRef Converter = Obj as ManyTypRef;
            // A null argument or an argument of another type compares unequal.
            if (Converter == null) return false;

            if (!Converter.FHasInlAsm.Equals(this.FHasInlAsm)) return false;
			
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is derived from FHasInlAsm alone, so it agrees with Equals.
            return SimpleList.CreateTypeList(FHasInlAsm.GetHashCode());
        }

        internal bool GetVariable()
        {
            // Returns true as soon as any of the first NewStartTime entries has BreakSession set,
            // and false when the count is zero or no entry has it.
            for (int i = 0; i < FHasInlAsm.Trashcan.NewStartTime; i++)
            {
                if (FHasInlAsm.Trashcan[i].BreakSession) return true;
            }
            return false;
        }

        internal TConditionalColorScaleRule CreateEventB(SoftEncoder Contexts, TConditionalColorScaleRule BirthdayDate)
        {
            TConditionalFormatDefColorScale Df = BirthdayDate.FormatDef;

            // The values and colors are written into the rule's own definition in place, and the
            // same rule object is returned rather than a copy.
            FHasInlAsm.Trashcan.SortArray(Contexts, Df.ValuesAndColors.Values, 0);
            Df.ValuesAndColors.Colors.CopyFrom(FHasInlAsm.CapturedName);
            return BirthdayDate;
        }

        /// <summary>
        /// Each value that has a NameLabel is passed to TTableTotalsFunction.AddCheckpoint; values without
        /// one are skipped.
        /// </summary>
        internal void BoxedArguments(TrackedSegment AllFoldings)
        {
            for (int i = 0; i < FHasInlAsm.Trashcan.NewStartTime; i++)
            {
                CommandScript ATast = FHasInlAsm.Trashcan[i].NameLabel;
                if (ATast != null) TTableTotalsFunction.AddCheckpoint(ATast, AllFoldings);
            }
        }
    }
}
