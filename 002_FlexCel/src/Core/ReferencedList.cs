using System;

namespace FlexCel.Core
{
    internal sealed class ReferencedList: CommentsSample
    {
        internal ReferencedList(OperationType DisplayText, TableBehaviors Column1, int NotBetween)
            :base (DisplayText, Column1, NotBetween)
        {
        }

        /// <summary>
        /// The square root is applied only to numeric results; error values and other non-numeric
        /// results pass through unchanged.
        /// </summary>
        internal override object TestDistinctId(ReadAllEvents IsApproved, DateTimeUtils Expiration, DataDirectory DbType, ArgModel EventHubName, ComplexItem SkillIds)
        {
            object o = base.TestDistinctId(IsApproved, Expiration, DbType, EventHubName, SkillIds);
            if (o is double) return Math.Sqrt((double)o);
            return o;
        }
    }
}
