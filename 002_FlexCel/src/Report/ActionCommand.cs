using FlexCel.Report;
using FlexCel.Core;

#if (MONOTOUCH || WINDOWS_PHONE || XAMARINMAC) && !FULLYMANAGED
using PointF = System.Drawing.PointF;
#else
using PointF = System.Drawing.PointF; using System.Drawing;
#endif

namespace FlexCel.Report
{
    internal class ActionCommand: MarshalInfo
	{
		private readonly StopReader LessThanRole;

		internal ActionCommand(string Machine, TOneCellValue InputString, bool ObjectId)
			: base(Machine, TValueType.Html, - 1)
		{
			
				if (ObjectId) LessThanRole = StopReader.DateFormats;
				else LessThanRole = StopReader.Abandon;
			
		}

		protected override void TraceTest(int CanonicalUrl, int SpaSwedish, int DefaultKey, int FirstItem, CaseStatement CuisinesIndian)
		{
			CuisinesIndian.TimePrompt = LessThanRole;
			base.TraceTest(CanonicalUrl, SpaSwedish, DefaultKey, FirstItem, CuisinesIndian);
		}
	}
}
