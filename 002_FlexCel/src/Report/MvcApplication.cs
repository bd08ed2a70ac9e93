/*
 * A hash set of PowerSetting values. GetLambda returns the set held in a report's Standard
 * property, or null when the report is null.
 */
using System.Collections.Generic;

using System.Data.Common;
using System.Xml.Schema;
using FlexCel.Core;


namespace FlexCel.Report
{
    internal class MvcApplication : HashSet<PowerSetting>
    {
        internal static MvcApplication GetLambda(FlexCelReport Int64Property)
        {
            if (Int64Property == null) return null;
            return Int64Property.Standard;
        }
    }
}
