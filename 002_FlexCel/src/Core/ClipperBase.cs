/*
 * Collects the cells of a range or array into a new array, dropping nulls, errors or both
 * according to a level argument, and reading either row by row or column by column. Evaluate walks
 * the same cells twice. The first pass passes a null target and only counts the kept values; the
 * subclass then sizes the output through AddWithAlias, and the second pass stores each kept value
 * through GetInsideThing at its running index. SkipIf walks a cell reference through
 * ExcelFile.Adjust, IsSassOrScss walks an in-memory array, and GetAreaUrl decides for both which
 * values are dropped.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal abstract class ClipperBase: TFunctionToken
	{
		#region Sum
		internal override object Evaluate(TParsedTokenList PreviousPath, TFormulaCellContext SpaPackage2, TRangeAggregator ZOrder, TEvalState TimeMinutes, TEvaluationId MetaWriteRole)
		{
			bool IsLog = false;
			// Arguments come off the list last first, so with three arguments the value read here
			// is the order flag; when true, cells are read column by column.
			if (ArgCount > 2) //Log,..
			{
				object text = PreviousPath.EvaluateNext(SpaPackage2, TimeMinutes, MetaWriteRole);
				if (text is TFlxFormulaErrorValue) return text;
				// A null or ValueParser argument keeps the default false; any other value must
				// convert through UpdateSeats or the result is ErrValue.
				if (text != null && !(text is ValueParser) && !TParsedToken.UpdateSeats(text, out IsLog)) return TFlxFormulaErrorValue.ErrValue;
			}

			int Level = 0;
			// This is the level used by GetAreaUrl: 1 drops nulls, 2 drops error values, 3 drops
			// both, and any other number, including the default 0, keeps every cell.
			if (ArgCount > 1) //n,...
			{
				object lo = PreviousPath.EvaluateNext(SpaPackage2, TimeMinutes, MetaWriteRole);
				if (lo is TFlxFormulaErrorValue) return lo;
				TFlxFormulaErrorValue oe;
				if (!TParsedToken.SpecTestSub(lo, out Level, out oe)) return oe;
			}

			TCellRef R1;
			TCellRef C1;
			object[,] ResultsDouble;
			TFlxFormulaErrorValue c1 = TParsedToken.GetStackValue(PreviousPath, SpaPackage2, TimeMinutes, MetaWriteRole, out R1, out C1, out ResultsDouble, TFlxFormulaErrorValue.ErrRef, true, true, false);
			// Any result other than the cast value 255 is returned as is.
			if (c1 != (TFlxFormulaErrorValue)255) return c1;
			int NodeContent = -1;
			if (R1 != null)
			{
				// Both corners must refer to the same ExcelFile, since every cell is read through
				// the first corner's Defaulto.
				if (R1.Defaulto != C1.Defaulto) return TFlxFormulaErrorValue.ErrRef;
				SkipIf(TimeMinutes, MetaWriteRole, null, R1, C1, Level, IsLog, out NodeContent);
			}
			else if (ResultsDouble != null)
			{
				IsSassOrScss(null, ResultsDouble, Level, IsLog, out NodeContent);
			}
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// No kept cells gives ErrCalc. A negative count only comes from IsSassOrScss, for a
			// 1x1 array holding a ValueParser, and gives ErrValue.
			if (NodeContent == 0) return TFlxFormulaErrorValue.ErrCalc;
			if (NodeContent < 0) return TFlxFormulaErrorValue.ErrValue;
			// The second pass repeats the walk with the same level and order, so each index
			// GetInsideThing receives is below the count used to size the array.
			object[,] WriteResults = AddWithAlias(NodeContent);
			if (R1 != null)
				SkipIf(TimeMinutes, MetaWriteRole, WriteResults, R1, C1, Level, IsLog, out NodeContent);
			else
				IsSassOrScss(WriteResults, ResultsDouble, Level, IsLog, out NodeContent);

			return WriteResults;
		}

		private void IsSassOrScss(object[,] Modify, object[,] DefaultCursor, int ImageSize, bool LabelIndent, out int Advanced)
		{
			// A single empty (ValueParser) value is reported as -1 instead of being counted.
			if (DefaultCursor.GetLength(0) == 1 && DefaultCursor.GetLength(1) == 1 && DefaultCursor[0, 0] is ValueParser)
			{
				Advanced = -1;
				return;
			}
			
			Advanced = 0;
			int ExpireCacheControl = 0;
			int Convert = DefaultCursor.GetLength(1) - 1;
			int PeekChar = 0;
			int CacheObject = DefaultCursor.GetLength(0) - 1;

			// Row-major walk. For the 2x2 array {a,b;c,d} this branch yields a,b,c,d, while the
			// else branch yields a,c,b,d.
			if (!LabelIndent)
			{
				for (int DoConnect = PeekChar; DoConnect <= CacheObject; DoConnect++)
				{
					for (int Queue = ExpireCacheControl; Queue <= Convert; Queue++)
					{
						object TranslationMap = DefaultCursor[DoConnect, Queue];
						if (!GetAreaUrl(TranslationMap, ImageSize))
						{
							if (Modify != null) GetInsideThing(Modify, Advanced, TranslationMap);
							Advanced++;
						}
					}
				}
			}
			else
			{
				for (int PollMilliseconds = ExpireCacheControl; PollMilliseconds <= Convert; PollMilliseconds++)
				{
					for (int MaxAllowed = PeekChar; MaxAllowed <= CacheObject; MaxAllowed++)
					{
						object SedCostRxData = DefaultCursor[MaxAllowed, PollMilliseconds];
						if (!GetAreaUrl(SedCostRxData, ImageSize))
						{
							if (Modify != null) GetInsideThing(Modify, Advanced, SedCostRxData);
							Advanced++;
						}
					}
				}
			}
		}

		private void SkipIf(TEvalState DownloadPath, TEvaluationId History, object[,] Members, TCellRef AllEvents1, TCellRef NotRequired, int Values4, bool MessageCount, out int CallZone)
		{
			CallZone = 0;
			// Min and Max let the corners come in either order, so a range given bottom-right
			// first walks the same cells. FireMethod is the outermost loop and the first
			// coordinate passed to Adjust.
			int HighTimestamp = Math.Min(AllEvents1.FireMethod, NotRequired.FireMethod);
			int MinutesOut = Math.Max(AllEvents1.FireMethod, NotRequired.FireMethod);
			
			for (int values3 = HighTimestamp; values3 <= MinutesOut; values3++)
			{
				int IsCallMode = Math.Min(AllEvents1.Scrollable, NotRequired.Scrollable);
				int IncludeIn = Math.Max(AllEvents1.Scrollable, NotRequired.Scrollable);
				int IncomingWords = Math.Min(AllEvents1.GetterRole, NotRequired.GetterRole);
				int ItVars = Math.Max(AllEvents1.GetterRole, NotRequired.GetterRole);

				// Without the flag, GetterRole is the outer loop and Scrollable the inner one,
				// matching row-major order; the else branch swaps them.
				if (!MessageCount)
				{
					for (int BabyName = IncomingWords; BabyName <= ItVars; BabyName++)
					{
						for (int BudgetLine = IsCallMode; BudgetLine <= IncludeIn; BudgetLine++)
						{
							object ProFileTextType;
							if (!TestMovePoint(AllEvents1.Defaulto, DownloadPath, History, values3, BabyName, BudgetLine, out ProFileTextType, Values4, Members != null))
							{
								if (Members != null) GetInsideThing(Members, CallZone, ProFileTextType);
								CallZone++;
							}
						}
					}
				}
				else
				{
					for (int ModificationCache = IsCallMode; ModificationCache <= IncludeIn; ModificationCache++)
					{
						for (int Personas = IncomingWords; Personas <= ItVars; Personas++)
						{
							object text2;
							if (!TestMovePoint(AllEvents1.Defaulto, DownloadPath, History, values3, Personas, ModificationCache, out text2, Values4, Members != null))
							{
								if (Members != null) GetInsideThing(Members, CallZone, text2);
								CallZone++;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// AddWithAlias gets the number of kept values and returns the output array. GetInsideThing
		/// stores one value at a zero-based running index, and the shape is left to the subclass.
		/// </summary>
		protected abstract object[,] AddWithAlias(int OriginalName);
		protected abstract void GetInsideThing(object[,] ResultUrl, int Renderer, object LiteralValue);

		/// <summary>
		/// Returns true when the value must be dropped; unknown levels never drop anything.
		/// </summary>
		private bool GetAreaUrl(object Warning, int ReaderId)
		{
			switch (ReaderId)
			{
				case 1:
					return Warning == null;
				case 2:
					return Warning is TFlxFormulaErrorValue;
				case 3:
					return (Warning is TFlxFormulaErrorValue) || Warning == null;
				default:
					return false;
			}
		}

		private bool TestMovePoint(ExcelFile ShouldRefresh, TEvalState MemberName, TEvaluationId PreviousPage, int ParentAssembly, int CastTypeToken, int Values1, out object ResetPeriod, int MinLength, bool DoubleN)
		{
			// When only counting with a level outside 1 to 3, the cell is not read, because every
			// cell is kept anyway. Levels 1 to 3 must read the value to decide.
			if (DoubleN || MinLength >= 1 && MinLength <= 3)
				ResetPeriod = ShouldRefresh.Adjust(ParentAssembly, CastTypeToken, Values1, -1, MemberName, PreviousPage);
			else 
				ResetPeriod = null;

			return GetAreaUrl(ResetPeriod, MinLength);
		}
		#endregion
		#region Constructors
		internal ClipperBase(int NextLine, TParsedTokenKind Language, TFunctionAndCache RootUrl):base(NextLine, Language, RootUrl){}
		#endregion
	}
}
