/*
 * Holds a two-color interpolation function, passed to ConverterBase with type 2, and writes it as
 * the C0, C1 and N entries of a PDF exponential function. CompareTo and GetHashCode cover the base
 * fields plus both color arrays and the exponent. This lets an equal function be found and reused
 * in the sorted list that ProxyGenerator searches.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class JoinType : ConverterBase
    {

        double[] WindDelta;
        double[] Scoped;
        double IsClosed;

        internal JoinType(double[] ObjectsLoaded, double[] ItemsInflight, double[] Rotate180, double[] Stateless, double BlogDate)
            : base(2, ObjectsLoaded, ItemsInflight)
        {
            WindDelta = Rotate180;
            Scoped = Stateless;
            IsClosed = BlogDate;
        }

        /// <summary>
        /// Base fields decide first; the two arrays and then the exponent only break ties, in the
        /// same order SaveToFile writes them.
        /// </summary>
        public override int CompareTo(object ActiveText)
        {
            int Result = base.CompareTo(ActiveText);
            if (Result != 0)
                return Result;

            JoinType Dest = ActiveText as JoinType;
            Result = FlexCel.Core.NormalState.AddError(WindDelta, Dest.WindDelta);
            if (Result != 0)
                return Result;

            Result = FlexCel.Core.NormalState.AddError(Scoped, Dest.Scoped);
            if (Result != 0)
                return Result;

            Result = IsClosed.CompareTo(Dest.IsClosed);

            return Result;
        }

        public override int GetHashCode()
        {
            // Hashes the same data CompareTo orders by, so functions that compare equal also hash
            // equal.
            return EndsWithSlash.GetTags(new int[] 
            { 
                this.NotOverridable, ConverterBase.Benefits(IconSupported), ConverterBase.Benefits(ActionEntries), 
                ConverterBase.Benefits(WindDelta), ConverterBase.Benefits(Scoped), IsClosed.GetHashCode()
            });
        }

        protected override void SaveToFile(SpinLock2 CopyTarget, BlackBranchVal CacheObjects, bool MapPathsToWeb)
        {
            // C0 is the value at input 0, C1 the value at input 1, and N the exponent;
            // ProxyGenerator always passes N = 1, which gives a straight blend.
            CopyTarget.MakeShared(TPdfToken.C0Name, Direction.GetInstruction(WindDelta, true));
            CopyTarget.MakeShared(TPdfToken.C1Name, Direction.GetInstruction(Scoped, true));
            CopyTarget.MakeShared(TPdfToken.NName, Direction.MemberIsHidden(IsClosed));
        }
    }
}
