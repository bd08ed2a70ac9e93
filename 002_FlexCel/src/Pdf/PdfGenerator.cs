/*
 * Provides a base type for numbered named resources that write their name and an object reference.
 * It also provides helpers giving the current local time and a PDF date string with the time zone
 * offset.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{	
	#region Internal Classes
	internal  abstract class VaryByAdded
	{
        protected int StringArray;
        protected int Registrations;
        private TPdfToken MembersByToken;


        protected VaryByAdded(int WriteCount2, TPdfToken Recovering)
        {
            StringArray = WriteCount2;
            MembersByToken = Recovering;
        }

        /// <summary>
        /// Writes the token name with the index and a space appended, then a reference to this
        /// object's number. That number is requested from RootNamespace on the first call and
        /// reused afterwards; zero or less means it is not yet assigned.
        /// </summary>
        public void InvokeToString(PartialInvoker FieldMap, StartReader RootNamespace)
        {

            OraFormat.AsReadCommand(FieldMap, HttpParameter.TestEqual(MembersByToken) +  StringArray.ToString(CultureInfo.InvariantCulture) + " ");
          if (Registrations <= 0)
            {
                Registrations = RootNamespace.GetImports();
            }
            ExitStatement.ControlCTrap(FieldMap, Registrations);
        }
    }
	#endregion

	#region Structures



    internal static class EllipseTool
    {
        internal static string IsRequest(DateTime ChildPopup)
        {
            // Produces the PDF date form; for example, an offset of -03:30 ends in -03'30'. The
            // minutes are the absolute minutes component of the offset at that instant.
            return ChildPopup.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(ChildPopup).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        internal static DateTime ReplaceChar1()
        {
            return DateTime.Now;
        }

    }

	#endregion

}
