/*
 * Groups three ushort values in a small struct set by its constructor, and defines a ushort list
 * type built by copying an existing collection.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal struct EnumUtils
	{
		public ushort CachedSettings;
		public ushort Scanned;
		public ushort InstanceExpr;

		public EnumUtils(ushort ContentVisible, ushort ThirdOne, ushort TopIntentScore)
		{
			CachedSettings = ContentVisible;
			Scanned = ThirdOne;
			InstanceExpr = TopIntentScore;
		}
	}
	internal class TimeoutHandler : List<ushort>
	{
		internal TimeoutHandler(ICollection<ushort> FolderSize): base(FolderSize)
        {
        }
	}
}
