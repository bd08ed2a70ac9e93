/*
 * Orders FakeObject values by comparing one object's StateActive with the other's LastDateTime.
 * When neither test holds, the two compare equal.
 */
# region Using Directives

using System.Collections.Generic;

# endregion

namespace FlexCel.Pdf
{
	internal class ErrorCodes : IComparer<FakeObject>
	{
        /// <summary>
        /// Shared instance, so callers need not allocate a comparer.
        /// </summary>
        public static ErrorCodes LeftButton = new ErrorCodes();

		public int Compare(FakeObject VaryBy, FakeObject RouteIterator)
		{
			if (VaryBy.StateActive < RouteIterator.LastDateTime) return -1;
			if (RouteIterator.StateActive < VaryBy.LastDateTime) return 1;

			return 0;
		}
	}
}
