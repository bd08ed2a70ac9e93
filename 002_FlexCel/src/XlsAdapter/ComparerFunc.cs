using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/*
	 * This is a simplfied internal representation of the Chart record.
	 */
	internal class ComparerFunc:FlexCel.Core.ButtonMixin
	{
		internal ComparerFunc(int taskBest, byte[] inspectRemote, DebuggerObject internalProtocol):base(taskBest, inspectRemote, internalProtocol)
		{
		}

		/// <summary>
		/// Two four-byte values, at offsets 0 and 4.
		/// </summary>
		internal long EntireSurface
		{
			get{return RemoveFolding(0);}
		}

		internal long IsPaused
		{
			get{return RemoveFolding(4);}
		}
	}
}
