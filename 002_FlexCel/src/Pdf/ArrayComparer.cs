/*
 * Compares number arrays and builds the header and footer of a PDF stream by sending tokens
 * through Detail, DateAuto and FadeInFunction. CreateDelegate is the full form. It opens a
 * dictionary, adds the Length key with the CallObj text for MinimumValue, adds any extra entries
 * and an optional Filter of FlateDecode, closes the dictionary and then sends the Stream token.
 * ImportString and TestUnmap call it with fewer options, and TestIsEmpty sends the closing tokens
 * after the data.
 */
namespace FlexCel.Pdf
{
	internal static class ArrayComparer
	{
		/// <summary>
		/// Compares two arrays of numbers: a null array goes first, then the shorter one, then the one with the
		/// smaller first different value.
		/// </summary>
		public static int CompareArrays(double[] a, double[] b)
		{
			if (a == null) return b == null ? 0 : -1;
			if (b == null) return 1;
			// Length decides before content, so {9} sorts before {1, 2}.
			int res = a.Length.CompareTo(b.Length);
			if (res != 0) return res;
			for (int i = 0; i < a.Length; i++)
			{
				// double.CompareTo puts NaN below every number and treats two NaNs as equal.
				res = a[i].CompareTo(b[i]);
				if (res != 0) return res;
			}
			return 0;
		}

		public static void ImportString(AsyncAction LargeImage, int LengthInMeters, bool DbAccessor)
		{
            TestUnmap(LargeImage, LengthInMeters, DbAccessor, null, null);
		}

        public static void TestUnmap(AsyncAction CssClass, int RemoteUrl, bool InsertSQL, TPdfToken[] NameSuffix, string[] CodeSize)
        {
            CreateDelegate(CssClass, RemoteUrl, InsertSQL, NameSuffix, CodeSize, null);
        }

	    public static void CreateDelegate(AsyncAction InQueryString, int MinimumValue, bool CompleteCalled, TPdfToken[] Container, string[] MinVersion, bool[] NotRequired)
		{
			DateAuto.GetUserState(InQueryString);
            Detail.ParseAliasList(InQueryString, TPdfTokens.GetString(TPdfToken.LengthName) + " ");
			FadeInFunction.InvalidateAll(InQueryString, MinimumValue);
			
			if (Container != null)
			{
				// MinVersion, and NotRequired when given, must be at least as long as Container;
				// entries flagged in NotRequired go out as delimited strings, the others as raw
				// text after the key.
				for (int i = 0; i < Container.Length; i++)
				{
					if (NotRequired == null || !NotRequired[i])
						DateAuto.Current(InQueryString, Container[i], MinVersion[i]);
					else
						DateAuto.ToAbsoluteUrl(InQueryString, Container[i], MinVersion[i]);
				}
			}
			
			if (CompleteCalled) OnTimerFired(InQueryString);

			DateAuto.NestedGenerics(InQueryString);
			ReportMatch(InQueryString);
		}
		
		public static void OnTimerFired(AsyncAction Classification)
		{
			DateAuto.WriteIntPtr(Classification, TPdfToken.FilterName, TPdfToken.FlateDecodeName);
		}
		
		public static void ReportMatch(AsyncAction JobDataMap)
		{
	        Detail.Test3x1(JobDataMap, TPdfTokens.GetString(TPdfToken.Stream));
		}
		public static void TestIsEmpty(AsyncAction PageBytes)
		{
            Detail.ParseAliasList(PageBytes, HostMetaProxy.WorkerBuses);
            Detail.Test3x1(PageBytes, TPdfTokens.GetString(TPdfToken.EndStream));
		}
	}
}
