/*
 * Stores four ints and does clamped counting on them. ShowNoMeetings and OptimizeBranch cap n-1 by
 * OneGig or HttpForwarder. TurnOffLogging and InitAttributes count the inclusive span from
 * Exterior or OutputMode up to that capped value.
 */
#region Usings

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	#region UdtStruct
	internal class UdtSym
	{
		#region Internal Fields (4)

        internal int Exterior;
        internal int OneGig;
        internal int OutputMode;
        internal int HttpForwarder;
        #endregion Internal Fields

		#region Internal Constructors (1)

        internal UdtSym(int HasYield, int CaretBlinkTime, int AuthorCountry, int IsSprite)
		{
			this.Exterior = HasYield;
            this.OneGig = CaretBlinkTime;
            this.OutputMode = AuthorCountry;
            this.HttpForwarder = IsSprite;
		}
		#endregion Internal Constructors

		#region Internal Methods (4)

        internal int ShowNoMeetings(int UserId)
		{
            return Math.Min(OneGig, UserId - 1);
        }

        internal int OptimizeBranch(int IsOrganizer)
        {
            return Math.Min(HttpForwarder, IsOrganizer - 1);
		}



        /// <summary>
        /// Returns zero when the capped value lies below Exterior. Example: Exterior 2, OneGig 10
        /// and argument 6 give min(10, 5) = 5 and 5 - 2 + 1 = 4; argument 2 gives 1, which is below
        /// 2, so 0.
        /// </summary>
        internal int TurnOffLogging(int SerializeJson)
		{
            int EndRow = ShowNoMeetings(SerializeJson);
            if (EndRow >= Exterior)
                return EndRow - Exterior + 1;
            return 0;
        }

        /// <summary>
        /// Does the same count on the other pair: OptimizeBranch capped by HttpForwarder, measured
        /// from OutputMode.
        /// </summary>
        internal int InitAttributes(int UnexpectedType)
		{
            int Dead = OptimizeBranch(UnexpectedType);
            if (Dead >= OutputMode)
                return Dead - OutputMode + 1;
            return 0;
		}
		#endregion Internal Methods
	}
	#endregion
}
