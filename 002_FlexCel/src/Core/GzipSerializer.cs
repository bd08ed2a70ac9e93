/*
 * Holds two bytes and two LeafDimArray values, all fixed at construction.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal struct GzipSerializer
	{
		public readonly byte IsInitialized;
		public readonly LeafDimArray Direction;
		public readonly byte Line;
		public readonly LeafDimArray Sort;

		public GzipSerializer(byte isInitialized, LeafDimArray direction, byte line, LeafDimArray sort)
		{
			this.IsInitialized = isInitialized;
			this.Direction = direction;
			this.Line = line;
			this.Sort = sort;
		}
		/// <summary>
		/// Both bytes are zero here, with Trace as the direction and ScheduledTasks as the sort.
		/// </summary>
		public static GzipSerializer Empty = new GzipSerializer(0, LeafDimArray.Trace, 0, LeafDimArray.ScheduledTasks);
	}
}
