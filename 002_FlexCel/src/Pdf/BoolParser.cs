using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class BoolParser
    {
        /// <summary>
        /// Opens a marked-content sequence. The property dictionary is always written, so BDC has
        /// its operand; it holds an MCID (zero or more) and extra properties when given.
        /// </summary>
        internal static void ToUInt(PortFinder aPdfBuffer, string aRole, int aMcid, string aProperties)
        {
            _FILETIME.CharNoCast(aPdfBuffer, "/" + aRole);


            CaseStatement.ResumeJob(aPdfBuffer);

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
            
			CaseStatement.ChooseNextTest(aPdfBuffer);
            _FILETIME.FromExpression(aPdfBuffer, TPdfTokens.GetString(TPdfToken.CommandBDC));
        }

        internal static void AssetElement(PortFinder aPdfBuffer)
        {
            _FILETIME.FromExpression(aPdfBuffer, TPdfTokens.GetString(TPdfToken.CommandEMC));
        }
    }
}
