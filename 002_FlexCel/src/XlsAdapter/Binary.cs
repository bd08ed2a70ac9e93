/*
 * Abstract base whose members are all abstract and which holds no state, so each concrete subclass
 * must supply all four operations.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class Binary
	{
		#region Methods
		#region Abstract
		internal abstract void EmitPrologue(int CommitStampEnd, TObjectProperties ZoomComboBox);

		internal abstract void ParseEquals(IdType CatchType);

		internal abstract BehaviorGraph DoCommit();
		#endregion

		#region Virtual

		internal abstract void DetachDragDrop(FileFormat IsCharSetAnsi, int AboutMe, string ArrowToken, SafeModeResult AcceptUrl);
		#endregion
		#endregion
	}
}
