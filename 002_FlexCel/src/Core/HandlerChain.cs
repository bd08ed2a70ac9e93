/*
 * Two small value structs: ResolveOptions pairs an int with a long, and BotServices holds a
 * reference style and a flag, with Subtract true only for R1C1.
 */
namespace FlexCel.Core
{
	internal struct ResolveOptions
	{
		public int ReadFloat;

		public long TheFlashObject;

		public ResolveOptions(int GetSnapshot, long GridFileInfo)
		{
			ReadFloat = GetSnapshot;
			TheFlashObject = GridFileInfo;
		}
	}

	internal struct BotServices
	{
		public static BotServices OverlayStatic;

		public TReferenceStyle HiddenProperty;
		public bool TheTracedNode;
		public bool Subtract => HiddenProperty == TReferenceStyle.R1C1;
	}
}
