/*
 * Four-integer value type that sorts by NextStepId alone but is equal only when all four fields
 * match, so CompareTo can return 0 for two values that Equals treats as different.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct GetResult : IComparable
    {
        internal int NextStepId;
        internal int DefaultSigSize;
        internal int NoSpec;
        internal int BinderTarget;

        /// <summary>
        /// The second argument fills NoSpec and the third fills DefaultSigSize, the reverse of the
        /// field declaration order.
        /// </summary>
        public GetResult(int IsChildContext, int UsingScopes, int UpdateObject, int SequencePoint)
        {
            NextStepId = IsChildContext;
            NoSpec = UsingScopes;
            DefaultSigSize = UpdateObject;
            BinderTarget = SequencePoint;
        }

        public int CompareTo(Object MemberNames)
        {
            // Anything that is not a GetResult, null included, sorts before this value.
            if (!(MemberNames is GetResult)) return -1;
            GetResult other = (GetResult)MemberNames;
            return NextStepId.CompareTo(other.NextStepId);
        }

        public override bool Equals(Object AInteger)
        {
            if (!(AInteger is GetResult)) return false;
            GetResult other = (GetResult)AInteger;
            return NextStepId == other.NextStepId && DefaultSigSize == other.DefaultSigSize && NoSpec == other.NoSpec && BinderTarget == other.BinderTarget;
        }

        public override int GetHashCode()
        {
            // Feeds the same four fields that Equals compares into Comparison.SetStartMode.
            return Comparison.SetStartMode(new int[] { NextStepId, NoSpec, DefaultSigSize, BinderTarget });
        }

        public static bool operator ==(GetResult ProjectContent, GetResult ServiceUris)
        {
            return ProjectContent.Equals(ServiceUris);
        }

        public static bool operator !=(GetResult ProjectContent, GetResult ServiceUris)
        {
            return !ProjectContent.Equals(ServiceUris);
        }
    }


}
