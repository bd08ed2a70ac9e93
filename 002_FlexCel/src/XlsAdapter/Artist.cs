/*
 * Copies a workbook's Manager, Company and Template properties, read through GetMemberType, into
 * three strings via Convert.ToString.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Artist
	{
		public string RuleSets;
		public string Canonicalizer;
		public string DumpStatistics;

		internal static Artist ListUsers(ExcelFile MyChild)
		{
			return new Artist()
			{
                RuleSets = System.Convert.ToString(MyChild.GetMemberType(TPropertyId.Manager)),
                Canonicalizer = System.Convert.ToString(MyChild.GetMemberType(TPropertyId.Company)),
                DumpStatistics = System.Convert.ToString(MyChild.GetMemberType(TPropertyId.Template))
            };
		}
	}
}
