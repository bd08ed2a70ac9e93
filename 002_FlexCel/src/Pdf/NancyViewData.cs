/*
 * Holds one tagged item for XmlFormatter. Oldest3 goes to AddContentTag as the K number and
 * ProtectedField as the Alt text. Array0 picks the role through AndTest: "Chart" for HEADER and
 * "Figure" for any other value.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Pdf
{
	internal class NancyViewData
	{
		public readonly int Oldest3;
		public readonly string ProtectedField;
		public readonly MockDbFactory Array0;

		public NancyViewData(int MinMins, string EmitHeaders, MockDbFactory SecondVersion)
		{
			Oldest3 = MinMins;
			ProtectedField = EmitHeaders;
			Array0 = SecondVersion;
		}

		public string LastExtent
		{
			get { return AndTest(Array0); }
		}

		public static string AndTest(MockDbFactory CoreCore)
		{
			switch (CoreCore)
			{
				case MockDbFactory.HEADER:
					return "Chart";

				case MockDbFactory.ClipType:
				case MockDbFactory.Undolist:
				case MockDbFactory.CallerFilePath:
				case MockDbFactory.Verified:
				case MockDbFactory.GenericsOnly:
				default:
					return "Figure";
			}
		}
	}
}
