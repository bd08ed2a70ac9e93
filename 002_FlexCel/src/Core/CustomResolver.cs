/*
 * A value-type pair of StreamResponse references with value equality. The == operator compares
 * both members with Object.Equals, and Equals and != both defer to it. GetHashCode mixes the same
 * two members. NotNullCheck returns a copy in which each non-null member is replaced by its
 * DoPurge result for the given MouseHover.
 */
using System;

namespace FlexCel.Core
{
    #region Using Directives

    #endregion

    #region CustomResolver
    internal struct CustomResolver
    {
        internal StreamResponse FindPromoCode;
        internal StreamResponse StartCol;

        internal CustomResolver(StreamResponse ExitCode, StreamResponse IsDirty)
        {
            FindPromoCode = ExitCode;
            StartCol = IsDirty;
        }

        internal CustomResolver NotNullCheck(MouseHover Compress)
        {
            // The default struct has both members null, so a member that is null in the source
            // stays null in the result.
            CustomResolver Result = new CustomResolver();
            if (FindPromoCode != null) Result.FindPromoCode = FindPromoCode.DoPurge(Compress);
            if (StartCol != null) Result.StartCol = StartCol.DoPurge(Compress);
            return Result;
        }

        #region Overrides
        public override bool Equals(object Updated)
        {
            // A null argument or a boxed value of another type returns false before the unboxing
            // cast, which would otherwise throw.
            if (!(Updated is CustomResolver)) return false;

            return ((CustomResolver)Updated) == this;
        }

        public static bool operator == (CustomResolver LastCallToGo, CustomResolver InputLength)
        {
            return Object.Equals(LastCallToGo.FindPromoCode, InputLength.FindPromoCode) && Object.Equals(LastCallToGo.StartCol, InputLength.StartCol);
        }

        public static bool operator != (CustomResolver LastCallToGo, CustomResolver InputLength)
        {
            return !(LastCallToGo == InputLength);
        }

        public override int GetHashCode()
        {
            // Built from the same two members that == compares, so equal pairs give equal hashes.
            return QSimCNOT.GetMappers(FindPromoCode, StartCol);
        }
        #endregion

    }
    #endregion
}
