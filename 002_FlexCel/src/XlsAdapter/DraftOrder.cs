/*
 * Fills a TChartFrameOptions from a chain of records. LoadSymbols passes this record's
 * ColorOutHigh chain to MovePosition. MovePosition walks the chain in order and chooses a branch
 * by each entry's UserAboutMe id, setting line options, fill options, rounded corners or extra
 * options. Order matters, because an Lct entry works with whatever LineOptions the entries before
 * it produced.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    internal class DraftOrder: ModuleSecurity
	{
		#region Constructors
        internal DraftOrder(int IndentCaseBody, byte[] VerifiedEmail, LayoutParser RangeStart)
            : base(IndentCaseBody, VerifiedEmail, RangeStart)
        { }

		#endregion

		#region Procedures
		internal TChartFrameOptions LoadSymbols(ExcelFile AttemptedValue)
		{
			return MovePosition(AttemptedValue, ColorOutHigh);
		}

		internal static TChartFrameOptions MovePosition(ExcelFile StatusLine, Router3 AreSame)
		{
			// The defaults are null line, fill and extra options and no rounded corners. They come
			// back unchanged when the chain is null or has no matching entry.
			TChartFrameOptions Result = new TChartFrameOptions(null, null, null, false);
			if (AreSame == null) return Result;

			for (int i = 0; i < AreSame.SomeBoolean; i++)
			{
				ModuleSecurity Obj = AreSame[i] as ModuleSecurity;
				if (Obj == null) continue;

				switch (Obj.UserAboutMe)
				{
					case (int)XlsBiff.Fbi2:
						MergeResult FbiObj = Obj as MergeResult;
						// A later Fbi2 entry replaces LineOptions, so an Lct entry sees only the
						// value set before it, or null if none was set.
						Result.LineOptions = FbiObj.AddLeft();
						break;

					case (int)XlsBiff.Lct:
						FlexCel.Core.HttpSendPart LctObj = Obj as FlexCel.Core.HttpSendPart;
						if (LctObj == null) break;
						LctObj.GetDatabase(Result.LineOptions, StatusLine);
						break;

					case (int)XlsBiff.Fo:
						FlexCel.Core.ObjChain2 FoObj = Obj as FlexCel.Core.ObjChain2;
						// Both colours go through MessageHeader.BeginInvoke, and DBDatabase is
						// cast to the pattern style.
						Result.FillOptions = new ChartFillOptions(MessageHeader.BeginInvoke(FoObj.ResponseText), MessageHeader.BeginInvoke(FoObj.AsRegex), (TChartPatternStyle)FoObj.DBDatabase);
						Result.RoundedCorners = FoObj.Chosen;
						break;

					case (int)XlsBiff.Fofo2:
						// Only the first Fofo2 entry is used. InitProducers starts reading the
						// chain at the entry after it, i + 1.
						if (Result.ExtraOptions == null)
						{
							Applications FoFo2Obj = Obj as Applications;
                            Result.ExtraOptions = FoFo2Obj.InitProducers(AreSame, i + 1, null);
						}
						break;

					default:
						continue;
				}
			}
			return Result;
        }

		#endregion
	}
}
