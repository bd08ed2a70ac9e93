/*
 * Reads stored values from SlotSym32 data and turns the value at offset 24 into a chart marker
 * type.
 */
namespace FlexCel.XlsAdapter
{
	internal class ImportAction: SlotSym32
	{
		internal ImportAction(int HasEquals, byte[] StockCount, TriggerWrapper CompletionList): base(HasEquals, StockCount, CompletionList){}

        /// <summary>
        /// Translates only a 30-byte record holding 19 at offset 18 and 34 at offset 22; values 35
        /// to 44 map to a marker, and anything else returns DelegateToken unchanged.
        /// </summary>
        internal FlexCel.Core.TChartMarkerType TestUnixEpoch(FlexCel.Core.TChartMarkerType DelegateToken)
		{
			if (RPRealmUriSsl.Length == 30 && GenerateNewId(18) == 19 && GenerateNewId(22) == 34) 
				switch (GenerateNewId(24))
				{
					case 35: return FlexCel.Core.TChartMarkerType.None;
					case 36: return FlexCel.Core.TChartMarkerType.Diamond;
					case 37: return FlexCel.Core.TChartMarkerType.Square;
					case 38: return FlexCel.Core.TChartMarkerType.Triangle;
					case 39: return FlexCel.Core.TChartMarkerType.X;
					case 40: return FlexCel.Core.TChartMarkerType.Star;
					case 41: return FlexCel.Core.TChartMarkerType.DowJones;
					case 42: return FlexCel.Core.TChartMarkerType.StandardDeviation;
					case 43: return FlexCel.Core.TChartMarkerType.Circle;
					case 44: return FlexCel.Core.TChartMarkerType.Plus;
				}
			return DelegateToken;
		}

		internal int LabelIndent
		{
			get {return GenerateNewId(12);}
		}

		internal int IsRetryable
		{
			get 
			{
				return GenerateNewId(18);
			}
		}

	}
}
