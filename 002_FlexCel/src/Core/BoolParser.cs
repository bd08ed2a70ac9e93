/*
 * Sums the squared deviations of numeric cells from a fixed mean and returns the total together
 * with how many values contributed. OnFailed walks a cell range through the workbook. Before
 * scanning, it looks up a result stored under a key built from the bounds, the mean and the
 * evaluation state, and it stores its own result afterwards. CopyDatabase merges two partial
 * results, Test1747Case2 handles an in-memory array and IsBetween adds one value, all measured
 * against the same mean PInvokeImpl.
 */
using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Core
{
	/// <summary>
	/// This tool is used to calculate the sum of the squared deviations of a range
	/// from a given mean.
	/// </summary>
	internal class BoolParser: TRangeAggregator
	{
		/// <summary>
		/// Mean that each value is compared to. It is also part of the lookup key, so results for
		/// different means are kept apart.
		/// </summary>
		private readonly double PInvokeImpl;
		/// <summary>
		/// When true, logical cells count with the number UpdateQuery returns for them and text
		/// cells count as 0; when false, only numeric cells count.
		/// </summary>
		private readonly bool AddressDetails;

		internal BoolParser(double IsDefinition, bool Ascending)
		{
			PInvokeImpl = IsDefinition;
			AddressDetails = Ascending;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal override object OnFailed(TFormulaCellContext ControlPoints, string Altitude, int FullyTrusted, int SourceBarValue, int Directories, int EndTag, int SimpleProperty, int CorAppDomain2, TEvalState Column1, TEvaluationId Minimum)
		{
			// GetWikiById may adjust the six bounds through ref before they are used for the key
			// and the loops.
			GetWikiById(ref FullyTrusted, ref SourceBarValue, ref Directories, ref EndTag, ref SimpleProperty, ref CorAppDomain2);
			TValueAndCount Result = null;
			Client1 NewProxyKey = new Client1(FullyTrusted, SourceBarValue, Directories, EndTag, SimpleProperty, CorAppDomain2, PInvokeImpl, Column1);
			SequencePoint InputsNeeded = AddressDetails ? SequencePoint.OneArg : SequencePoint.CIJump;
			// On a hit, the stored TValueAndCount is returned without reading any cell.
			if (ControlPoints.Workbook.SignOutCalled.BoolToInt(InputsNeeded, NewProxyKey, out Result)) return Result;

			double SumSq = 0;
			long Count = 0;

			// The first two bounds drive the outer loop, the third and fifth drive the middle loop
			// (capped by GetRowCount), and the fourth and sixth limit the columns.
			for (int Graph = FullyTrusted; Graph <= SourceBarValue; Graph++)
			{
				int UploadImg = ControlPoints.Workbook.GetRowCount(Graph);
				for (int Modules = Directories; Modules <= SimpleProperty; Modules++)
				{
					if (Modules > UploadImg) break;
					if (Column1.Markers && ControlPoints.Workbook.GetRowHidden(Graph, Modules)) continue; //If it's hidden, we won't compute it.
					int RssAggregator = ControlPoints.Workbook.ColToIndex(Graph, Modules, CorAppDomain2);
					if (RssAggregator == 0) continue;
					// Cells of a row are visited from the highest index down. Indexes whose column
					// lies above the upper bound are skipped, and the break once a column falls
					// below the lower bound relies on columns growing with the index.
					for (int Controllers = RssAggregator; Controllers > 0; Controllers--)
					{
						int UpgradeColumns = ControlPoints.Workbook.ColFromIndex(Graph, Modules, Controllers);
						if (UpgradeColumns > CorAppDomain2) continue;
						if (UpgradeColumns == 0) continue;
						if (UpgradeColumns < EndTag) break;
						TCellType MoveCoordinates;
						TFlxFormulaErrorValue HtmlSave;
						double Sewers = ControlPoints.Workbook.UpdateQuery(Graph, Modules, UpgradeColumns, Controllers, Column1, Minimum, out MoveCoordinates, out HtmlSave);

						// 255 is the no-error marker and any other value is an error: it is
						// skipped when CurrentMembers is set and returned as the whole result
						// otherwise.
						if (HtmlSave != (TFlxFormulaErrorValue)255)
						{
							if (!Column1.CurrentMembers) return HtmlSave;
							continue;
						}

						if (AddressDetails)
						{
							if (MoveCoordinates == TCellType.Bool) MoveCoordinates = TCellType.Number;
							if (MoveCoordinates == TCellType.String){Sewers = 0; MoveCoordinates = TCellType.Number;}
						}

						if (MoveCoordinates != TCellType.Number) continue;

						// Example: with mean 2, the numbers 1 and 4 add 1 and 4, giving SumSq 5
						// and Count 2.
						double Difference = Sewers - PInvokeImpl;
						SumSq += Difference * Difference;
						Count++;
					} //f Controllers
				}//for Modules
			}//For Graph

			TValueAndCount Real= new TValueAndCount(SumSq, Count);
			// Only a completed scan is stored; early error returns are not.
			ControlPoints.Workbook.SignOutCalled.TestUpdateInfo(InputsNeeded, NewProxyKey, Real);
			return Real;
		}

		internal override object CopyDatabase(object MaxMessageSize, object GameObject, bool NickNames)
		{
			// Errors propagate first, the left one winning. A null side counts as empty and yields
			// the other side, and any other value that is not a TValueAndCount gives ErrValue.
			if (MaxMessageSize is TFlxFormulaErrorValue) return MaxMessageSize;
			if (GameObject is TFlxFormulaErrorValue) return GameObject;

			TValueAndCount FirstSA = MaxMessageSize as TValueAndCount;
			TValueAndCount SecondSA = GameObject as TValueAndCount;
			if (FirstSA == null)
			{
				if (MaxMessageSize == null) return SecondSA;
				return TFlxFormulaErrorValue.ErrValue;
			}
			if (SecondSA == null)
			{
				if (GameObject == null) return FirstSA;
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Merging partial results is left to TValueAndCount, which receives the mean.
			return FirstSA.PullAll(SecondSA, PInvokeImpl);
		}

		internal override object Test1747Case2(object[,] Dictionary)
		{
			// Only double entries count; errors, text and logical entries in the array are
			// ignored.
			TValueAndCount Result = new TValueAndCount(0, 0);
			for (int NoCase = 0; NoCase < Dictionary.GetLength(0); NoCase++)
			{
				for (int Sets = 0; Sets < Dictionary.GetLength(1); Sets++)
				{
					object Secure = Dictionary[NoCase, Sets];
					if (!(Secure is double)) continue;
					double Difference = (double)Secure - PInvokeImpl;
					Result.Value += Difference * Difference;
					Result.Count++;
				}
			}
		
			return Result;
		}

		internal override void IsBetween(TValueAndCount IsFailed, double AnimalProperty)
		{
			// Adds one value's squared deviation: 5 with mean 2 adds 9 to Value and one to Count.
			IsFailed.Value += (AnimalProperty - PInvokeImpl) * (AnimalProperty - PInvokeImpl);
			IsFailed.Count++;
		}
	}
}
