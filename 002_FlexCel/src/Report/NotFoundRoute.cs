using System;
using FlexCel.Report;
using FlexCel.Core;
using System.Globalization;

#if (MONOTOUCH || WINDOWS_PHONE || XAMARINMAC) && !FULLYMANAGED
using PointF = System.Drawing.PointF;
#else
using PointF = System.Drawing.PointF; using System.Drawing;
#endif

namespace FlexCel.Report
{
    internal class NotFoundRoute: MarshalInfo
	{
		private NotFoundRoute(string CompensateId)
            : base(CompensateId, TValueType.SwapChartSeries, -1)
        {
        }

        internal static MarshalInfo ConvertToSByte(ExcelFile Context, FileActions OtherDetail, int Capacity, TOneCellValue CanonicalName,
            TRichString Fraction, TRichString SUCCEEDED, ConstantCast Morphable, FlexCelReport VirtualRowInterval)
		{
			return new NotFoundRoute(Convert.ToString((string)Fraction, CultureInfo.CurrentCulture));
		}

        protected override void TraceTest(int SectionType, int LocalInstance, int ShouldBeMapped, int GotDefault, CaseStatement UrlData)
		{
			UrlData.Executor = true;
			base.TraceTest(SectionType, LocalInstance, ShouldBeMapped, GotDefault, UrlData);
		}
	}

}
