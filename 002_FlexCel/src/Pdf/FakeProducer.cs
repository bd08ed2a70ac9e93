/*
 * Writes the opening and closing markers of PDF objects and references to them, in one of two
 * modes chosen by data.IsInt64.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	#region FakeProducer
	/// <summary>Generates string for the kind of objects.</summary>
	internal static class FakeProducer
	{
		#region Public Methods
		public static void MaxLinesTest(DropModel sh, CronTrigger data, int num)
		{
			// In this mode the object is registered through WriteTimestamp and RouteWhatever, and
			// no Obj header is written; GetMvid likewise skips EndObj, so both ends stay in step.
			if (data.IsInt64)
			{
				data.WriteTimestamp(sh, num);
				sh.RouteWhatever(num, data.NewDictionary(sh), data.Created);
				return;
			}

			sh.IsCorrupt(num, data);
			HttpResponse.ParseTens(data, String.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), num));
		}

		public static void GetMvid(CronTrigger data)
		{
			if (!data.IsInt64) HttpResponse.ParseTens(data, TPdfTokens.GetString(TPdfToken.EndObj));
		}

		public static void CreateMono(CronTrigger data, int length)
		{
			HttpResponse.ParseTens(data, String.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), length));
		}

		/// <summary>
		/// Returns the same text that CreateMono writes, for callers that build strings.
		/// </summary>
		public static string OnProcessExit(int num)
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), num);
		}
		#endregion
	}
	#endregion
}
