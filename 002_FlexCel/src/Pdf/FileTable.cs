/*
 * Holds a font action and an optional font name, with Arial used when no name is set. IsGlobal
 * gives the default: the Error action and no name.
 */
namespace FlexCel.Pdf
{
	internal struct FileTable 
	{
        public TUnlicensedFontAction PRIME4;

		public string RawMap;

		/// <summary>
		/// Returns "Arial" for both null and empty RawMap.
		/// </summary>
		internal string StartEditing()
		{
			if (!string.IsNullOrEmpty(RawMap))
				return RawMap;

			return "Arial";
		}


		internal static FileTable IsGlobal()
		{
			FileTable cache = new FileTable();
            cache.PRIME4 = TUnlicensedFontAction.Error;
            cache.RawMap = null;
			return cache;
		}
	}
}
