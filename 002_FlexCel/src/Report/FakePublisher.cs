/*
 * Holds an AllCommand and, during evaluation, queues a copy of it on the dialog's ForceOneLine,
 * when present, with its first value taken from the current row plus one, before the base
 * evaluation runs.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class FakePublisher : WhitespaceNode
	{
		#region Variables
		AllCommand NamespaceID;
		#endregion

        internal FakePublisher(string ClientId, TOneCellValue FromAssetPath, AllCommand LibraryVersion)
			: base(ClientId, TValueType.DeleteRow, -1)
		{
			this.NamespaceID = LibraryVersion;
        }

        protected override void MatchStloc(int PhysicalPaths, int Customer, int SeatInfo, int DefaultFlags, ErrorDialog Navigate)
        {
            if (Navigate.ForceOneLine != null)
            {
				// The first argument is PhysicalPaths + 1, so position 4 is queued as 5; EventId
				// and FakeEngine are reused from the stored command.
				AllCommand Src = new AllCommand(PhysicalPaths + 1, this.NamespaceID.EventId, NamespaceID.FakeEngine);
                Navigate.ForceOneLine.EnsureState(Src);
            }
            base.MatchStloc(PhysicalPaths, Customer, SeatInfo, DefaultFlags, Navigate);
        }
	}
}
