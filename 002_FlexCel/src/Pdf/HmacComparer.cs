/*
 * Holds nine readonly values and an array of doubles, all set once by the constructor.
 */
using System;

using gid = System.Int32;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class HmacComparer
    {
        // ReSharper disable InconsistentNaming
        internal readonly TUIColor HandlerBMock;
        internal readonly TypeParser Locals;
        internal readonly TUIHatchStyle FormPost;
        internal readonly TUIColor Iscarded;
        internal readonly double QueryPath;
        internal readonly TUIDashStyle UserBinPath;
        internal readonly TLineCap Graph;
        internal readonly TLineJoin StateComplete;
        internal readonly double HasValue;
        /// <summary>
        /// This field is not readonly, so the array reference can be replaced after construction.
        /// </summary>
        internal double[] PublicGetters;
        // ReSharper restore InconsistentNaming

        internal HmacComparer(TUIColor PersistCommit, TypeParser CountChanging, TUIHatchStyle Description, TUIColor Values6, double SelectAll, TUIDashStyle LocalName, TLineCap ContinueLabel, TLineJoin DownVotes, double Int64Value, double[] DummyProp)
        {
            HandlerBMock = PersistCommit;
            FormPost = Description;
            Iscarded = Values6;
            QueryPath = SelectAll;
            Locals = CountChanging;
            UserBinPath = LocalName;
            Graph = ContinueLabel;
            StateComplete = DownVotes;
            HasValue = Int64Value;
            // The array is cloned, so later changes to the caller's array do not reach
            // PublicGetters. A null DummyProp throws here.
            PublicGetters = (double[])DummyProp.Clone();
        }
    }
}
