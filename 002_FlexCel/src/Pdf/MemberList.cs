/*
 * Writes one graphics-state resource into an output stream as PDF objects and lets content refer
 * to it. FixUpOldFormat writes the state's name and an object reference, taking the object id from
 * XRef on first use, and DoMiter writes the name followed by the Commandgs token. AddListener then
 * writes the object itself, keyed by the Type and ExtGStateName tokens with an alpha entry. When
 * StateData.ConditionRole is set, it also nests a mask dictionary that points at a second object,
 * which Test3x2 writes right afterwards as a form stream. The two object ids are the state shared
 * between these calls, so FixUpOldFormat must run before AddListener.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MemberList : IComparable
    {
        private readonly int StateId;
        /// <summary>
        /// Zero until FixUpOldFormat allocates it; every later reference reuses the same id.
        /// </summary>
        private int StateObjectId;
        private readonly FadeInFunction StateData;
        private readonly string BBox;
        /// <summary>
        /// Set only in AddListener when a mask is present, and read by Test3x2 to open the mask
        /// object.
        /// </summary>
        private int SMaskObjectId;
        private readonly int AlphaValue;
        private readonly TPdfToken AlphaOperator;

        public MemberList(int nStateId, int nAlphaValue, TPdfToken nAlphaOperator, FadeInFunction nData, string nBBox)
        {
            StateId = nStateId;
            this.AlphaValue = nAlphaValue;
            this.AlphaOperator = nAlphaOperator;
            StateData = nData;
            BBox = nBBox;
        }

        public void DoMiter(GenClass DataStream)
        {
            BitSet.GetTextRun(DataStream, OldState + " " + KnownInfo.Handles(TPdfToken.Commandgs));
        }

        public void FixUpOldFormat(GenClass DataStream, DtoModel XRef)
        {
            BitSet.AddKeyAndValue(DataStream, OldState + " ");
            // Because the id is allocated lazily, repeated references share one id. AddListener
            // relies on this having run, otherwise it passes id zero to RenameFile.
            if (StateObjectId <= 0) StateObjectId = XRef.GetCallstack();
            LinearStraight.CreateModule(DataStream, StateObjectId);
        }

        public string OldState
        {
            get
            {
                return KnownInfo.Handles(TPdfToken.GStatePrefix) + StateId.ToString(CultureInfo.InvariantCulture);
            }
        }

        public void AddListener(GenClass DataStream, DtoModel XRef)
        {
            LinearStraight.RenameFile(XRef, DataStream, StateObjectId);

            RelationType.GetRouteInfo(DataStream);
            RelationType.MyHandler(DataStream, TPdfToken.TypeName, TPdfToken.ExtGStateName);
            // AlphaValue is scaled to a fraction, for example 128 becomes 128 / 255 ≈ 0.502, and
            // is written under the AlphaOperator key.
            RelationType.TrySettingId(DataStream, AlphaOperator, VenueSearch.SetCursor(AlphaValue / 255d));

            if (StateData.ConditionRole != null)
            {
                SMaskObjectId = XRef.GetCallstack();
                BitSet.GetTextRun(DataStream, KnownInfo.Handles(TPdfToken.SMaskName));
                RelationType.GetRouteInfo(DataStream);
                RelationType.MyHandler(DataStream, TPdfToken.TypeName, TPdfToken.MaskName);
                RelationType.MyHandler(DataStream, TPdfToken.SName, TPdfToken.AlphaName);

                BitSet.AddKeyAndValue(DataStream, KnownInfo.Handles(TPdfToken.GName) + " ");
                LinearStraight.CreateModule(DataStream, SMaskObjectId);

                RelationType.DecompileEvent(DataStream);
            }


            // Closes the outer dictionary and finishes the first object before the mask object is
            // written, so the two objects are emitted one after the other rather than one inside
            // the other.
            RelationType.DecompileEvent(DataStream);
            LinearStraight.ChooseNextTest(DataStream);
            if (StateData.ConditionRole != null) Test3x2(DataStream, XRef);
        }

        /// <summary>
        /// Requires StateData.ConditionRole to be non-null and SMaskObjectId to be set by
        /// AddListener. The Length entry is taken from ConditionRole, which is then written as the
        /// stream body between the stream markers.
        /// </summary>
        public void Test3x2(GenClass DataStream, DtoModel XRef)
        {
            LinearStraight.RenameFile(XRef, DataStream, SMaskObjectId);

            RelationType.GetRouteInfo(DataStream);
            RelationType.ClearImpl(DataStream, TPdfToken.LengthName, StateData.ConditionRole.Length);
            RelationType.MyHandler(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
            RelationType.MyHandler(DataStream, TPdfToken.SubtypeName, TPdfToken.FormName);
            RelationType.TrySettingId(DataStream, TPdfToken.BBoxName, BBox);
            BitSet.GetTextRun(DataStream, KnownInfo.Handles(TPdfToken.GroupName));
            RelationType.GetRouteInfo(DataStream);
            RelationType.MyHandler(DataStream, TPdfToken.SName, TPdfToken.TransparencyName);
            RelationType.DecompileEvent(DataStream);

            if (StateData.FtrCtr != null)
            {
                BitSet.GetTextRun(DataStream, KnownInfo.Handles(TPdfToken.ResourcesName));
                RelationType.GetRouteInfo(DataStream);
                BitSet.AddKeyAndValue(DataStream, StateData.FtrCtr(DataStream, XRef));
                RelationType.DecompileEvent(DataStream);
            }

            RelationType.DecompileEvent(DataStream);
            RemoveFlags.AssertConstant(DataStream);
            BitSet.AddKeyAndValue(DataStream, StateData.ConditionRole);
            RemoveFlags.TakeShouldTake(DataStream);
            LinearStraight.ChooseNextTest(DataStream);
        }

        #region IComparable Members

        /// <summary>
        /// Orders by alpha, then operator, then mask content, then bounding box, so equal states
        /// sort next to each other. Any object that is not a MemberList sorts first.
        /// </summary>
        public int CompareTo(object objTo)
        {
            MemberList st2 = objTo as MemberList;
            if (st2 == null) return -1;

            int result = AlphaValue.CompareTo(st2.AlphaValue);
            if (result != 0) return result;

            result = AlphaOperator.CompareTo(st2.AlphaOperator);
            if (result != 0) return result;

            // String.Compare orders null before any string. StateId and the object ids take no
            // part, so states that differ only in id compare as 0.
            result = String.Compare(StateData.ConditionRole, st2.StateData.ConditionRole, StringComparison.Ordinal);
            if (result != 0) return result;

            result = String.Compare(BBox, st2.BBox, StringComparison.Ordinal);
            if (result != 0) return result;


            return 0;
        }

        #endregion
    }
}
