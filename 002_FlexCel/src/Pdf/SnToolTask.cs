/*
 * Writes the start and end of numbered objects and references to them. Numbers are formatted with
 * the invariant culture, so digits don't depend on the machine's locale. Distinct and
 * GetImageBytes both branch on PaidDate and work as a pair.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class SnToolTask
    {
        /// <summary>
        /// When PaidDate is true, the object goes through ToServiceXml and BindGetIndex; otherwise
        /// CreateBuilder is called for ElseToken and the Obj token, formatted with ElseToken, is
        /// written.
        /// </summary>
        public static void Distinct(LineCurveTool Political, SimpleSource ViewModelType, int ElseToken)
        {
            if (ViewModelType.PaidDate)
            {
                ViewModelType.ToServiceXml(Political, ElseToken);
                Political.BindGetIndex(ElseToken, ViewModelType.LoadResources(Political), ViewModelType.ConverterType);
            }
            else
            {
                Political.CreateBuilder(ElseToken, ViewModelType);
                ProfileFields.GetLogoutUrl(ViewModelType, string.Format(CultureInfo.InvariantCulture, ThingService.ScrollToLine(TPdfToken.Obj), ElseToken));
            }
        }

        /// <summary>
        /// Writes EndObj only when PaidDate is false, matching the Obj written in Distinct's second
        /// branch.
        /// </summary>
        public static void GetImageBytes(SimpleSource IsAtSafePoint)
        {
            if (!IsAtSafePoint.PaidDate)
            {
                ProfileFields.GetLogoutUrl(IsAtSafePoint, ThingService.ScrollToLine(TPdfToken.EndObj));
            }
        }

        public static void BaseTestMethod(SimpleSource LastContact, int BirthDay)
        {
            ProfileFields.GetLogoutUrl(LastContact, String.Format(CultureInfo.InvariantCulture, ThingService.ScrollToLine(TPdfToken.CallObj), BirthDay));
        }

        /// <summary>
        /// Returns the same text that BaseTestMethod writes.
        /// </summary>
        public static string ChangeLinePart(int WaitQueueSize)
        {
            return String.Format(CultureInfo.InvariantCulture, ThingService.ScrollToLine(TPdfToken.CallObj), WaitQueueSize);
        }
    }
}
