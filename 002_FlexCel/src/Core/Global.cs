/*
 * Holds four sizes set together by the constructor (stack, queue, recovery queue and worksheet
 * position stack); it has no logic of its own.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class Global
	{
		#region Private Fields
		internal int StackSize;
		internal int QueueSize;
		internal int RecoveryQueueSize;
		internal int WorksheetPosStackSize;
		#endregion

		#region Constructor
		internal Global( int stackSize, int queueSize, int recoveryQueueSize, int worksheetPosStackSize)
		{
			this.StackSize = stackSize;
			this.QueueSize = queueSize;
			this.RecoveryQueueSize = recoveryQueueSize;
			this.WorksheetPosStackSize = worksheetPosStackSize;
		}
		#endregion
	}
}
