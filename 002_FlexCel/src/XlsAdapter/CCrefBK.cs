/*
 * Declares the TokenScope enum and the TryExpr interface for the XlsAdapter code; the TokenScope
 * values are set explicitly, and the enum is not marked as flags.
 */
using System.Resources;
#region Uses
using System.Drawing.Text;

using FlexCel.Render;

using FlexCel.Pdf;
#endregion
using FlexCel.Core;
using FlexCel.DOM;

namespace FlexCel.XlsAdapter
{
	internal enum TokenScope
	{
		VboxInputSpin = 0x05,
		StreamingData = 0x10,
		PartitionAt = 0x20,
		CreatorMaps = 0x40
	}

	internal interface TryExpr
	{
		void RenderSection(int DateTime2, int IsSetter, int NavigatePage, bool PublicBlobName);
		int BuildNodeModel();
		int AddOnce();
		ListBlockItem PushMode(int ResultUrl);
		bool GetLocalCount();
	}
}
