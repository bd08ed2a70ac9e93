using System.Xml.Serialization;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class TypeTuple
    {
        /// <summary>
        /// Opens a marked-content sequence. The property dictionary is always written, empty when
        /// there is no MCID and no attributes; a negative MCID means no MCID.
        /// </summary>
        internal static void AsNumber(LeafVFTPath aCos, string aTag, int MCID, string AttString)
        {
            ImportExpr.AddAssemblies(aCos, "/" + aTag);
            PolicyServer.IsLower(aCos);

            if (MCID >= 0)
            {
                ImportExpr.AddAssemblies(aCos, TPdfTokens.GetString(TPdfToken.MCIDName));
                ImportExpr.AddAssemblies(aCos, " ");
                ImportExpr.AddAssemblies(aCos, MCID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(AttString))
            {
                ImportExpr.AddAssemblies(aCos, AttString);
            }
            // Closes the dictionary opened above.
            PolicyServer.SendAll(aCos);

            ImportExpr.AnimateShow(aCos, TPdfTokens.GetString(TPdfToken.CommandBDC));
        }

        /// <summary>
        /// Must be paired with each AsNumber call.
        /// </summary>
        internal static void IsWindow(LeafVFTPath aCos)
        {
            ImportExpr.AnimateShow(aCos, TPdfTokens.GetString(TPdfToken.CommandEMC));
        }
	}
}
