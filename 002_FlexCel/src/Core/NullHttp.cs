/*
 * Computes a harmonic mean. HitTestCore adds 1/x for each number and counts them, and
 * DispatchCommit divides the count by that sum. Example: 1, 2 and 4 give a sum of 1.75 and a count
 * of 3, so the result is 3/1.75 ≈ 1.714. An empty count gives ErrNA.
 */
namespace FlexCel.Core
{
	#region NullHttp
	/// <summary>
	/// A function to return the harmonic mean of the values defined by parameters.
	/// </summary>
	internal sealed class NullHttp :LeafMethodList
	{
		internal NullHttp(int ExtentHeight, SeatUpdated FavoriteNumber, Formatting ListenPort)
			: base(ExtentHeight, FavoriteNumber, ListenPort, 0, false, false)
		{
		}

		internal override object DispatchCommit(PageType Wanted, UIModes AttemptedValue, TrieUriRouter Resident,	VenuesResponse ElseToken, WebParameter NavPage3)
		{
			object preResult = HitTestCore(Wanted, AttemptedValue, GetPath.LeakDetector, ElseToken, NavPage3);
			if (preResult is TFlxFormulaErrorValue) return preResult;
			EmptyList indp = preResult as EmptyList;
			if (indp == null) return TFlxFormulaErrorValue.ErrNA;
			if (indp.Reduce == 0) return TFlxFormulaErrorValue.ErrNA;
			
			double harmonicMean = indp.InitException / indp.Reduce;

			if (harmonicMean == 0) return TFlxFormulaErrorValue.ErrNum;
			return 1/harmonicMean;
		}

		internal object HitTestCore(PageType UrlPrefix, UIModes IsDouble,	TrieUriRouter LongPrimitive, VenuesResponse LineContent, WebParameter EmployerIds)
		{
			long count = 0;
			double sum = 0;

			// Ranges come back as EmptyList partial sums and are merged. Under TestEvents, a
			// boolean counts as 1 or 0 and other non-null non-numbers count as 0; otherwise they
			// are skipped. Numeric text is converted, and any value of 0 or below stops with
			// ErrNum.
			for (int i = LiteralContent; i < DefaultRadius2; i++)
			{
				object o = UrlPrefix.FindFnFor(IsDouble, LongPrimitive, LineContent, EmployerIds);
				if (o is TFlxFormulaErrorValue) return o;

				object[,] arr = o as object[,];
				if (arr != null) o = LongPrimitive.WithEventType(arr);
				if (o is TFlxFormulaErrorValue) return o;

				EmptyList partial = o as EmptyList;
				if (partial != null)
				{
					sum += partial.InitException;
					count += partial.Reduce;
				}
				else
				{
					o = NoCodec.GetStart(o);
					if (TestEvents)
					{
						if (o is bool)
						{
							if ((bool) o) o = 1.0;
							else o = 0.0;
						}
						else if (o != null && !(o is double)) o = 0.0;
					}

					double contentCategory;
					if (o is string && NoCodec.ReaderRead(o, out contentCategory)) o = contentCategory;

					if (o is double)
					{
						if ((double)o <= 0) return TFlxFormulaErrorValue.ErrNum;
						sum += 1 / (double) o;
						count++;
					}
				}
			}

			return new EmptyList(sum, count);
		}
	}
	#endregion NullHttp
}
