/*
 * Pairs a TUnlicensedFontAction with a font name. ReadInput uses "Arial" when the name is null or
 * empty, so DeleteToken's Error value with no name also reads back as "Arial".
 */
namespace FlexCel.Pdf
{
	/// <summary>
	/// Summary description for TFontCacheInfo.
	/// </summary>
	internal struct SiblingType
	{
		public TUnlicensedFontAction SnapshotHeader;
		public string AddFlag;

        internal string ReadInput()
        {
            if (!string.IsNullOrEmpty(AddFlag))
            {
                return AddFlag;
            }

            return "Arial";
        }

        internal static SiblingType DeleteToken()
        {
            return new SiblingType { SnapshotHeader = TUnlicensedFontAction.Error, AddFlag = null };
        }
    }
}
