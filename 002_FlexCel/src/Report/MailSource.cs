using FlexCel.Core;

#if (MONOTOUCH)
using FlexCel.Mac;
#elif (COCOA)
using FlexCel.Mac;
#else
#endif

namespace FlexCel.Report
{
	static class MailSource
	{
		/// <summary>
		/// Returns the relation between the left cell and the right cell.
		/// </summary>
		internal static ListDependency GetTemplate(TXlsCellRange left, TXlsCellRange right)
		{
			if (left.Left == right.Left && left.Top == right.Top && left.Right == right.Right && left.Bottom == right.Bottom) return ListDependency.DesiredLength;
			if (left.Right < right.Left || left.Left > right.Right || left.Bottom < right.Top || left.Top > right.Bottom) return ListDependency.StartOnLoad;
			if (left.Left <= right.Left && left.Top <= right.Top && left.Right >= right.Right && left.Bottom >= right.Bottom) return ListDependency.EnvVar1Key;
			if (right.Left <= left.Left && right.Top <= left.Top && right.Right >= left.Right && right.Bottom >= left.Bottom) return ListDependency.LineComment;
			return ListDependency.CopyId;
		}

	}
}
