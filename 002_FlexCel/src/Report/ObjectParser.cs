/*
 * Classifies how two cell ranges relate: identical, disjoint, first containing the second, second
 * containing the first, or partial overlap.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region ObjectParser
	internal static class ObjectParser
	{
		/// <summary>
		/// Equality is checked before containment because identical ranges pass both containment
		/// tests. For example, (1,1)-(5,5) against (2,2)-(3,3) returns BusEvents.
		/// </summary>
		internal static ProcessRunner FindPackage(TXlsCellRange RichStatus, TXlsCellRange CopiedFiles)
		{
			if (RichStatus.Left == CopiedFiles.Left && RichStatus.Top == CopiedFiles.Top && RichStatus.Right == CopiedFiles.Right && RichStatus.Bottom == CopiedFiles.Bottom) return ProcessRunner.FormPost;
			if ((RichStatus.Right < CopiedFiles.Left || RichStatus.Left > CopiedFiles.Right || RichStatus.Bottom < CopiedFiles.Top || RichStatus.Top > CopiedFiles.Bottom)) return ProcessRunner.BlobStorage;
			if (RichStatus.Left <= CopiedFiles.Left && RichStatus.Top <= CopiedFiles.Top && RichStatus.Right >= CopiedFiles.Right && RichStatus.Bottom >= CopiedFiles.Bottom) return ProcessRunner.BusEvents;
			if (CopiedFiles.Left <= RichStatus.Left && CopiedFiles.Top <= RichStatus.Top && CopiedFiles.Right >= RichStatus.Right && CopiedFiles.Bottom >= RichStatus.Bottom) return ProcessRunner.TestEvent;
			return ProcessRunner.Minfos;
		}
	}
	#endregion

}
