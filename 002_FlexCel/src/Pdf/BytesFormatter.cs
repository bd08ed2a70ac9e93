/*
 * Writes indirect object headers, trailers and references; the writer's MediaPath flag changes how
 * headers and trailers are handled.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class BytesFormatter
	{
		public static void AddNullType(SetChannel NextActionTime, ResolveFlags ResourceHash, int ResponseTo)
		{
			// In this mode the object is registered through ForKey and TestTimeToLive, and no
			// header text is written; MatchString likewise skips the trailer.
			if (ResourceHash.MediaPath)
			{
				ResourceHash.ForKey(NextActionTime, ResponseTo);
				NextActionTime.TestTimeToLive(ResponseTo, ResourceHash.AutoScrollTest(NextActionTime), ResourceHash.HandlerType);
				return;
			}

			// The object number is registered with the writer before the header text is written.
			NextActionTime.NullableValue(ResponseTo, ResourceHash);

			BadJob2.PushBack(ResourceHash, string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.Obj), ResponseTo));
		}

		public static void MatchString(ResolveFlags IsFaulted)
		{
			if (!IsFaulted.MediaPath)
			{
				BadJob2.PushBack(IsFaulted, ObjectPool.TryRemoveRule(TPdfToken.EndObj));
			}
		}

		public static void Test3655Case2(ResolveFlags YieldToken, int CorProcess)
		{
			BadJob2.PushBack(YieldToken, string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.CallObj), CorProcess));
		}

		/// <summary>
		/// Gives the same reference text as Test3655Case2, but returns it so it can be used as a
		/// dictionary value.
		/// </summary>
		public static string CreateHasher(int HasContent)
		{
			return string.Format(CultureInfo.InvariantCulture, ObjectPool.TryRemoveRule(TPdfToken.CallObj), HasContent);
		}
	}
}
