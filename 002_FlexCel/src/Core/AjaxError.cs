/*
 * Groups four optional IndexHelper references into one ProductShort record that compares by value.
 * Equals compares the fields pairwise through Object.Equals, so two nulls in the same field match,
 * and GetHashCode combines the same four fields. VerifyTypes returns a new record in which each
 * non-null field is replaced by its ShiftTest result for the given argument; null fields stay
 * null.
 */
using System;

namespace FlexCel.Core
{
    internal class AjaxError : ProductShort
	{
        internal IndexHelper Salt1; //buffer 2 - shared string
        internal IndexHelper Scheduler; //rgbdataformat format string
        internal IndexHelper TheRouteValues; //theme
        internal IndexHelper SqlDbType; //style name.

        internal AjaxError()
		{
			ShowHelpCmd = Sprite.DeclaringType;
		}

		public override bool Equals(object SourceValue)
		{
			// Anything that is not an AjaxError, including null, is unequal.
			if (!(SourceValue is AjaxError)) return false;
            AjaxError Other = (AjaxError)SourceValue;
            
            if (!Object.Equals(Salt1, Other.Salt1)) return false;
			if (!Object.Equals(Scheduler, Other.Scheduler)) return false;
			if (!Object.Equals(TheRouteValues, Other.TheRouteValues)) return false;
			if (!Object.Equals(SqlDbType, Other.SqlDbType)) return false;
			return true;
		}

		public override int GetHashCode()
		{
            return TableJoin.ToBsonDocument(Salt1, Scheduler, TheRouteValues, SqlDbType);
		}

        public override ProductShort VerifyTypes(GetResult ArgumentTypes)
        {
            AjaxError Copy = new AjaxError();
            if (Salt1 != null) Copy.Salt1 = Salt1.ShiftTest(ArgumentTypes);
            if (Scheduler != null) Copy.Scheduler = Scheduler.ShiftTest(ArgumentTypes);
            if (TheRouteValues != null) Copy.TheRouteValues = TheRouteValues.ShiftTest(ArgumentTypes);
            if (SqlDbType != null) Copy.SqlDbType = SqlDbType.ShiftTest(ArgumentTypes);
            return Copy;
        }
	}
}
