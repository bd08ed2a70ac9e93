#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif
using ActionJackson = FlexCel.Pdf.ActionJackson;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class UnfocusData
	{
		internal TUIColor HasThis;
		internal FnExpr RemotePath;
		internal TUIHatchStyle OldOffset;
		internal TUIColor TrueBlock;
		internal double GettingContent;
		internal TUIDashStyle PackageFolder;
		internal double[] DefaultVerSize;

		internal UnfocusData(TUIColor DefaultPoint, FnExpr AccessorFirst, TUIHatchStyle Restarted, TUIColor ErrorsCount, double CatchClauses, TUIDashStyle VirtualMember, double[] Screen)
		{
			HasThis = DefaultPoint;
			OldOffset = Restarted;
			TrueBlock = ErrorsCount;
			GettingContent = CatchClauses;
			RemotePath = AccessorFirst;
			PackageFolder = VirtualMember;
			DefaultVerSize = (double[])Screen.Clone();
		}
	}
}
