/*
 * Replaces the item at position 0 with the ushort array stored for its Scanned index, passed to
 * SaveEditText.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class NullTarget : DTOObject

    {

        private UInt16[][] NotJoinMeeting;
        internal void LookupClassMap(int FooterView)
        {
            // Must run before SetRegisters to allocate one slot per index.
            NotJoinMeeting = new UInt16[FooterView][];
        }

        internal void SetRegisters(int Expired, UInt16[] ReflectionName)
        {
            // Stores the caller's array by reference, without copying, so later changes to it show
            // through.
            NotJoinMeeting[Expired] = ReflectionName;
        }

        public override bool ThrowProtocol(MatcherHelpers IsDesktopWin32, SomeEndpoint ProgressSpeed, int Weather, MvxException InitialCatalog, UInt16 ReturnTo)
        {
            int coverageIndex = Scanned.ForOpenType(IsDesktopWin32.LoadFileData(0));
            if (coverageIndex < 0 || coverageIndex >= NotJoinMeeting.Length) { return false; }

            IsDesktopWin32.SaveEditText(0, NotJoinMeeting[coverageIndex]);
            return true;
        }

    }

}
