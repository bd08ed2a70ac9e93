using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class BoolParser
    {
        /// <summary>
        /// Opens a marked-content sequence. The property dictionary is written only when there is
        /// an MCID (zero or more) or extra properties; otherwise only the tag precedes BDC.
        /// </summary>
        internal static void ToUInt(PortFinder aPdfBuffer, string aRole, int aMcid, string aProperties)
        {
            _FILETIME.CharNoCast(aPdfBuffer, "/" + aRole);


            if (aMcid >= 0 || !string.IsNullOrEmpty(aProperties))
            {
                CaseStatement.ResumeJob(aPdfBuffer);
			}

            if (aMcid >= 0)
            {
                _FILETIME.CharNoCast(aPdfBuffer, TPdfTokens.GetString(TPdfToken.MCIDName));
                _FILETIME.CharNoCast(aPdfBuffer, " ");
                _FILETIME.CharNoCast(aPdfBuffer, aMcid.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(aProperties))
            {
                _FILETIME.CharNoCast(aPdfBuffer, aProperties);
            }
            
			// Must use the same condition as the opening so the dictionary is closed exactly when
			// it was opened.
			if (aMcid >= 0 || !string.IsNullOrEmpty(aProperties))
            {
                CaseStatement.ChooseNextTest(aPdfBuffer);
			}
            _FILETIME.FromExpression(aPdfBuffer, TPdfTokens.GetString(TPdfToken.CommandBDC));
        }

        internal static void AssetElement(PortFinder aPdfBuffer)
        {
            _FILETIME.FromExpression(aPdfBuffer, TPdfTokens.GetString(TPdfToken.CommandEMC));
        }
    }
}
