/*
 * FindForwarder passes this record, together with TokenValue.DbghdrSize and a false flag, to
 * IsInProgress.AssignToken.ScanForFavIcon; the constructor only forwards the data to the base.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents the TABLE, 0x236 Biff record.
	/// </summary>
	internal class TableHeap: ListBlockItem
	{
		internal TableHeap(int PrivateBinPath, byte[] SpecialVersion): base(PrivateBinPath, SpecialVersion)
		{
		}

        internal override void FindForwarder(ClassOverrides IsInProgress, ResourceHash TokenValue)
		{
			IsInProgress.AssignToken.ScanForFavIcon(TokenValue.DbghdrSize, this, false);
		}
	}
}
