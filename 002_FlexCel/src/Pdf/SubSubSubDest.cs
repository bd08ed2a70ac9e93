/*
 * Pairs an unlicensed-font action with an optional font name; an empty or null name falls back to
 * a fixed default.
 */
namespace FlexCel.Pdf
{
	internal struct SubSubSubDest
	{
		public TUnlicensedFontAction SetKeywordRole;
		public string Manual;

		internal string FindTypeMap()
		{
			if (Manual != null && Manual.Length > 0) return Manual;
			return "Arial";
		}

		internal static SubSubSubDest TestMix()
		{
			return new SubSubSubDest()
			{
				SetKeywordRole = TUnlicensedFontAction.Error,
				Manual = null,
			};
		}
	}
}
