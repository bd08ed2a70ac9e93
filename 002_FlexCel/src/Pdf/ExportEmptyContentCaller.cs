/*
 * Holds a FubuRequest table that AsyncNewArray sizes and CreateGeometry fills by index.
 * GetStatistics subclasses add one DetailDto reference.
 */
using FlexCel.Pdf;
using ActionJackson = FlexCel.Pdf.ActionJackson;

namespace FlexCel.Pdf
{
	internal class MockBuilder
	{
		internal ushort UseTypeName;

		internal ushort CharSetNotSpec;

		internal FubuRequest[] PackageLength;

		public void AsyncNewArray(int Calendarname)
		{
			PackageLength = new FubuRequest[Calendarname];
		}

		public void CreateGeometry(int ResultUrl, FubuRequest OnMono)
		{
			// The index must be below the size last passed to AsyncNewArray.
			PackageLength[ResultUrl] = OnMono;
		}
	}

	internal abstract class FubuRequest { }

	internal abstract class GetStatistics : FubuRequest
	{
		internal DetailDto LayoutEnglish;
	}
}
