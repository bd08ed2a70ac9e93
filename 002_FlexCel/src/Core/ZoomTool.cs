/*
 * Finds the smallest numeric value in a range, in two partial results or in an array, and returns
 * null when there is no number. OnFailed looks up a stored result keyed by the bounds and the
 * evaluation state, with a selector set by PreviewWidth. It scans only on a miss and stores the
 * minimum it finds. The two shared instances differ in that flag: DoNotChange also counts logical
 * and text cells, while DecimalCtorInt counts numbers only.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool is used to calculate the minimum of a range, or a two-arguments
	/// functions.
	/// </summary>
	internal class ZoomTool: TRangeAggregator
	{
		/// <summary>
		/// When true, logical cells count with the value UpdateQuery returns and text cells count
		/// as 0.
		/// </summary>
		private readonly bool PreviewWidth;
		private ZoomTool(bool SnapshotTime)
		{
			PreviewWidth = SnapshotTime;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal override object OnFailed(TFormulaCellContext TextBackground, string ParentElement, int SelectAll, int RollbackCalled, int TheImage, int FavoriteFlavor, int Variance, int TagSet, TEvalState Political, TEvaluationId Replies)
		{
			GetWikiById(ref SelectAll, ref RollbackCalled, ref TheImage, ref FavoriteFlavor, ref Variance, ref TagSet);
			Client1 MashupSubMgrKey = new Client1(SelectAll, RollbackCalled, TheImage, FavoriteFlavor, Variance, TagSet, Political);
			// The selector keeps the results of the two instances apart, since the key does not
			// include the flag.
			SimpleFactory FileDistribution = PreviewWidth ? SimpleFactory.OneArgNoDefault : SimpleFactory.TwoArgNoDefault;

			double Documents;
			if (TextBackground.Workbook.SignOutCalled.NoLevelsTest(FileDistribution, MashupSubMgrKey, out Documents)) return Documents;

			Documents = 0;
			// Stays true until the first number is met, so a first value above the initial 0 is
			// still taken. Example: 4, 9, -2 gives 4, then stays 4, then becomes -2.
			bool Reachable = true;
			for (int Graph = SelectAll; Graph <= RollbackCalled; Graph++)
			{
				int UploadImg = TextBackground.Workbook.GetRowCount(Graph);
				for (int Modules = TheImage; Modules <= Variance; Modules++)
				{
					if (Modules > UploadImg) break;
					if (Political.Markers && TextBackground.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = TextBackground.Workbook.ColToIndex(Graph, Modules, TagSet);
					if (RssAggregator == 0) continue;
					// Cells are visited from the highest index down; the break below the lower
					// column bound relies on columns growing with the index.
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = TextBackground.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > TagSet) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < FavoriteFlavor) break;
						TCellType MoveCoordinates;
						TFlxFormulaErrorValue HtmlSave;
						double Sewers = TextBackground.Workbook.UpdateQuery(Graph, Modules, UpgradeColumns, Controllers, Political, Replies, out MoveCoordinates, out HtmlSave);

						// Any value other than the 255 marker is an error; it is skipped under
						// CurrentMembers and returned otherwise.
						if (HtmlSave != (TFlxFormulaErrorValue)255)
						{
							if (Political.CurrentMembers) continue;
							return HtmlSave;
						}

						if (MoveCoordinates == TCellType.Bool && PreviewWidth) MoveCoordinates = TCellType.Number; //treat a string as an empty cell.
						if (MoveCoordinates == TCellType.String && PreviewWidth) {Sewers = 0; MoveCoordinates = TCellType.Number;}

						if (MoveCoordinates != TCellType.Number) continue;

						if (Reachable || Sewers < Documents) //we want to know if Documents was set or not.
						{
							Documents = Sewers;
							Reachable = false;
						}
					} //f Controllers
				}//for Modules
			}//For Graph

			// When no number is found, null is returned and nothing is stored, so later calls scan
			// again.
			if (Reachable) return null;
			TextBackground.Workbook.SignOutCalled.Forward3(FileDistribution, MashupSubMgrKey, Documents);

			return Documents;
		}

		internal override object CopyDatabase(object Tables, object CommandScript, bool ProxyUrl)
		{
			if (Tables is TFlxFormulaErrorValue) return Tables;
			if (CommandScript is TFlxFormulaErrorValue) return CommandScript;

			double For = 0;

			// A null side yields the other side unconverted. Otherwise both sides convert through
			// TryHandleChar with the passed flag, and a failed conversion gives ErrValue.
			if (Tables == null) return CommandScript;
			if (!TParsedToken.TryHandleChar(Tables, out For, ProxyUrl)) return TFlxFormulaErrorValue.ErrValue;

			double ManyKeyColumns = 0;
			if (CommandScript == null) return Tables;
			if (!TParsedToken.TryHandleChar(CommandScript, out ManyKeyColumns, ProxyUrl)) return TFlxFormulaErrorValue.ErrValue;

			return Math.Min(For, ManyKeyColumns);
		}

		internal override object Test1747Case2(object[,] PurgeStorage)
		{
			object Scores = null;
			for (int NoCase = 0; NoCase < PurgeStorage.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < PurgeStorage.GetLength(1); Sets++)
				{
					// The first error in the array is returned at once. Entries that are not
					// doubles are skipped, and the result is null when there are none.
					if (PurgeStorage[NoCase, Sets] is TFlxFormulaErrorValue) return PurgeStorage[NoCase, Sets];
					if (!(PurgeStorage[NoCase, Sets] is double)) continue;
					double A = (double)PurgeStorage[NoCase, Sets];
					if (Scores == null || (double)Scores > A) Scores = A;
				}
			}
			return Scores;
		}

		internal static readonly ZoomTool DecimalCtorInt = new ZoomTool(false);
		internal static readonly ZoomTool DoNotChange = new ZoomTool(true);
	}
}
