/*
 * Finds the largest numeric value in a range, in two partial results or in an array, and returns
 * null when there is no number. OnFailed checks for a stored result keyed by the bounds and the
 * evaluation state, with a selector chosen by HttpErrorMask. It scans only on a miss and stores
 * the maximum it finds. The two shared instances differ only in that flag: ReifySym counts logical
 * and text cells, and MinErrDist does not.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool is used to calculate the maximum of a range, or a two-arguments
	/// functions.
	/// </summary>
	internal class LeafDefArg: TRangeAggregator
	{
		/// <summary>
		/// When true, logical cells count with the value UpdateQuery returns and text cells count
		/// as 0.
		/// </summary>
		private readonly bool HttpErrorMask;
		private LeafDefArg(bool IsZeroInteger)
		{
			HttpErrorMask = IsZeroInteger;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal override object OnFailed(TFormulaCellContext Expando, string Member5, int Identifiers, int FontStyle, int MaxColor, int GroupKeyword, int Subtract, int FileSuffix, TEvalState TestString, TEvaluationId TypeKeyword)
		{
			GetWikiById(ref Identifiers, ref FontStyle, ref MaxColor, ref GroupKeyword, ref Subtract, ref FileSuffix);
			Client1 SubscriptionsKey = new Client1(Identifiers, FontStyle, MaxColor, GroupKeyword, Subtract, FileSuffix, TestString);
			// The selector keeps the results of the two instances apart, since the key itself does
			// not include the flag.
			SimpleFactory FileDistribution = HttpErrorMask ? SimpleFactory.ZeroArgNoDefault : SimpleFactory.ZeroArgWithDefault;

			double Documents;
			if (Expando.Workbook.SignOutCalled.NoLevelsTest(FileDistribution, SubscriptionsKey, out Documents)) return Documents;

			Documents = 0;
			// Stays true until the first number is seen, so the first number is taken even when it
			// is below the initial 0. Example: 3, -5, 7 gives 3, then stays 3, then becomes 7.
			bool Reachable = true;
			for (int Graph = Identifiers; Graph <= FontStyle; Graph++)
			{
				int UploadImg = Expando.Workbook.GetRowCount(Graph);
				for (int Modules = MaxColor; Modules <= Subtract; Modules++)
				{
					if (Modules > UploadImg) break;
					if (TestString.Markers && Expando.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = Expando.Workbook.ColToIndex(Graph, Modules, FileSuffix);
					if (RssAggregator == 0) continue;
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = Expando.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > FileSuffix) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < GroupKeyword) break;
						TCellType MoveCoordinates;
						TFlxFormulaErrorValue HtmlSave;
						double Sewers = Expando.Workbook.UpdateQuery(Graph, Modules, UpgradeColumns, Controllers, TestString, TypeKeyword, out MoveCoordinates, out HtmlSave);

						// Any value other than the 255 marker is an error; it is skipped under
						// CurrentMembers and returned otherwise.
						if (HtmlSave != (TFlxFormulaErrorValue)255)
						{
							if (TestString.CurrentMembers) continue;
							return HtmlSave;
						}

						if (MoveCoordinates == TCellType.Bool && HttpErrorMask) MoveCoordinates = TCellType.Number; //treat a string as an empty cell.
						if (MoveCoordinates == TCellType.String && HttpErrorMask) {Sewers = 0; MoveCoordinates = TCellType.Number;}

						if (MoveCoordinates != TCellType.Number) continue;

						if (Reachable || Sewers > Documents) //we want to know if Documents was set or not.
						{
							Documents = Sewers;
							Reachable = false;
						}
					} //f Controllers
				}//for Modules
			}//For Graph

			// A range with no number returns null and is not stored, so later calls scan again.
			if (Reachable) return null;
			Expando.Workbook.SignOutCalled.Forward3(FileDistribution, SubscriptionsKey, Documents);

			return Documents;
		}

		internal override object CopyDatabase(object MessageId, object Defines, bool SubProperty1)
		{
			if (MessageId is TFlxFormulaErrorValue) return MessageId;
			if (Defines is TFlxFormulaErrorValue) return Defines;

			double For = 0;

			// A null side yields the other side unconverted. Otherwise both go through
			// TryHandleChar with the flag passed in, and a failed conversion gives ErrValue.
			if (MessageId == null) return Defines;
			if (!TParsedToken.TryHandleChar(MessageId, out For, SubProperty1)) return TFlxFormulaErrorValue.ErrValue;

			double ManyKeyColumns = 0;
			if (Defines == null) return MessageId;
			if (!TParsedToken.TryHandleChar(Defines, out ManyKeyColumns, SubProperty1)) return TFlxFormulaErrorValue.ErrValue;

			return Math.Max(For, ManyKeyColumns);
		}

		internal override object Test1747Case2(object[,] Reduce)
		{
			object Scores = null;
			for (int NoCase = 0; NoCase < Reduce.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < Reduce.GetLength(1); Sets++)
				{
					object Secure = Reduce[NoCase, Sets];
					// The first error met in the array is returned at once. Entries that are not
					// doubles are skipped, and the result is null when none are doubles.
					if (Secure is TFlxFormulaErrorValue) return Secure;
					if (!(Secure is double)) continue;
					double A = (double)Secure;
					if (Scores == null || (double)Scores < A) Scores = A;
				}
			}
			return Scores;
		}

		internal static readonly LeafDefArg MinErrDist = new LeafDefArg(false);
		internal static readonly LeafDefArg ReifySym = new LeafDefArg(true);
	}
}
