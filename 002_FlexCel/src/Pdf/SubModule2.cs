/*
 * Holds one stream's raw bytes along with an alternate encoding from BehaviorSearch.TestSymbol, an
 * integer array written under SizeName and an integer written under BitsPerSampleName. When the
 * caller's flag is set and the alternate is more than 30 bytes shorter, both the dictionary and
 * the body use the alternate, with an extra entry from DumpingHandler.SpawnMethod; otherwise the
 * raw bytes are written. CompareTo and GetHashCode extend the base ordering with this content.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class SubModule2:StreamHelpers 
    {
        /// <summary>
        /// Raw stream bytes.
        /// </summary>
        byte[] Progress;    
        /// <summary>
        /// Alternate encoding of the raw bytes, computed once in the constructor.
        /// </summary>
        byte[] Scheduler;

        int Broken;
        int[] VboxInputSpin;

        internal SubModule2(double[] ItemsMoved, double[] InReceive, byte[] ArgumentCount, int CssClass, int[] ConverterType)
            : base(0, ItemsMoved, InReceive)
        {
            Progress = ArgumentCount;
            Scheduler = BehaviorSearch.TestSymbol(ArgumentCount);
            Broken = CssClass;
            VboxInputSpin = ConverterType;
        }

        public override int CompareTo(object KeepConnection)
        {
            int baseCompare = base.CompareTo(KeepConnection);
            if (baseCompare != 0) return baseCompare;

            SubModule2 obj = KeepConnection as SubModule2;
            
            // Ties in the base fields are broken by the raw bytes, then the integer array, then
            // Broken.
            int linecompare = ObjNameSym.Detach(Progress, obj.Progress);
            if (linecompare != 0) return linecompare;

            int Multiplier = ObjNameSym.OnTimerFired(VboxInputSpin, obj.VboxInputSpin);
            if (Multiplier != 0) return Multiplier;

            int filterscompare = Broken.CompareTo(obj.Broken);
            if (filterscompare != 0) return filterscompare;

            // Reaching here means every key tied, so this is 0.
            return linecompare;
        }


        /// <summary>
        /// Combines the base fields with the raw bytes and Broken; the integer array does not enter
        /// the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int result = UpdateResult.AsReadCommand(Current.GetHashCode(), AddForwarder(TheObject), AddForwarder(EventStream), ByteContentHash(Progress), Broken.GetHashCode());
            return result;
        }



        /// <summary>
        /// Starts at 17 and for each byte multiplies by 31 and adds the byte, wrapping on overflow;
        /// [1,2] gives 16370 and an empty array gives 17.
        /// </summary>
        private static int ByteContentHash(byte[] data)
        {
            int h = 17;
            unchecked
            {
                for (int i = 0; i < data.Length; i++) h = h * 31 + data[i];
            }
            return h;
        }

        byte[] OnStatusLong(bool ColumnTemplate)
        {
            if (SendAsset(ColumnTemplate)) return Scheduler;
            else return Progress;
        }

        private bool SendAsset(bool CurrentPath)
        {
            // The alternate is used only when it saves more than 30 bytes: with 100 raw bytes, an
            // alternate of 69 qualifies and 70 does not.
            return (CurrentPath && Progress.Length > Scheduler.Length + 30);
        }

        protected override void EvaluateAs(BehaviorSearch RecoveryResult, DestinationFoo Throttle, bool KeyString)
        {
            // The length must describe the same bytes GetPrimaryKeys writes, so both pass the same
            // flag to OnStatusLong.
            ExprClass.GetArgArray(RecoveryResult, TPdfToken.LengthName, OnStatusLong(KeyString).Length.ToString(CultureInfo.InvariantCulture));

            // The extra entry appears only when the alternate body is written.
            if (SendAsset(KeyString))
                DumpingHandler.SpawnMethod(RecoveryResult);

            ExprClass.GetArgArray(RecoveryResult, TPdfToken.SizeName, LoginFixture.CanBeField(VboxInputSpin, true));
            ExprClass.SetAlias(RecoveryResult, TPdfToken.BitsPerSampleName, Broken);
        }

        protected override void GetPrimaryKeys(BehaviorSearch TagName, DestinationFoo Layers, bool MenuCategory)
        {
            DumpingHandler.GetHasValue(TagName);
            // The body sits between the markers written by GetHasValue and HasAttribute.
            TagName.StartManually(OnStatusLong(MenuCategory));
            DumpingHandler.HasAttribute(TagName);
        }

    }
}
