/*
 * Finds a value's 1-based position in a search vector and returns the entry at that position in a
 * result vector. With three arguments, the result vector is read first and the search vector
 * second. With two arguments, one range or array supplies both: ReadSymbolFile or DefineProperty
 * splits it into its first and last row or column. Each input is either a reference, given as two
 * corner TCellRefs, or an array. The result comes from RuleEntity when it is an array, or from a
 * cell offset from RuleLists otherwise.
 */
using System;

namespace FlexCel.Core
{
	internal class GeoJsonPolygon: TFunctionToken
	{
		internal GeoJsonPolygon(int NewIntent, TParsedTokenKind DecimalRange, TFunctionAndCache NameSuffix): base(NewIntent, DecimalRange, NameSuffix)
		{
		}

		internal override object Evaluate(TParsedTokenList XamlSource, TFormulaCellContext Database, TRangeAggregator CallConcierge, TEvalState PluralName, TEvaluationId FooValue)
		{
			TCellRef RuleLists = null;
			TCellRef FactBase = null;
			object[,] RuleEntity = null;
			if (FArgCount > 2)
			{

				TFlxFormulaErrorValue err = TParsedToken.SetFontFamily(XamlSource, Database, PluralName, FooValue, out RuleLists, out FactBase, out RuleEntity, TFlxFormulaErrorValue.ErrNA, true);

				if (err != (TFlxFormulaErrorValue)255) return err;
				if (RuleLists != null)
				{
					// Both corners of one reference must share Defaulto and FireMethod, otherwise
					// the result is ErrValue.
					if ((object)RuleLists.Defaulto != (object)FactBase.Defaulto || RuleLists.FireMethod != FactBase.FireMethod) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			TCellRef WriteClass = null;
			TCellRef UpdatedValue = null;
			object[,] Continuable = null;
			TFlxFormulaErrorValue err2 = TParsedToken.SetFontFamily(XamlSource, Database, PluralName, FooValue, out WriteClass, out UpdatedValue, out Continuable, TFlxFormulaErrorValue.ErrNA, true);
			if (err2 != (TFlxFormulaErrorValue)255) return err2;
			
			if (WriteClass != null)
			{
				if ((object)WriteClass.Defaulto != (object)UpdatedValue.Defaulto || WriteClass.FireMethod != UpdatedValue.FireMethod) return TFlxFormulaErrorValue.ErrValue;
			}


			if (FArgCount <= 2)
			{
				DefineProperty(ref Continuable, ref RuleEntity);

				ReadSymbolFile(ref WriteClass, ref UpdatedValue, ref RuleLists, ref FactBase);
			}

			//Get index for values array.
			object r = XamlSource.EvaluateNext(Database, PluralName, FooValue);
			if (r is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)r;

			object Index = null;
			if (Continuable != null)
			{
				Index = MessageBus.OnTimerTick(Continuable, r, 1, Database.Dates1904);
			}
			else
			{
				Index = MessageBus.TestTarget(WriteClass.Defaulto, WriteClass.FireMethod, WriteClass.GetterRole, WriteClass.Scrollable, UpdatedValue.GetterRole, UpdatedValue.Scrollable, r, 1, PluralName, FooValue, true);
			}

			if (Index is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)Index;

			// Both lookups are called with match argument 1 and must produce an int position;
			// anything else becomes ErrValue.
			if (!(Index is int)) return TFlxFormulaErrorValue.ErrValue;


			int Ind = checked((int)Index - 1);
			if (RuleEntity != null)
			{
				bool OneRow = false;
				int Count = RuleEntity.GetLength(0);
				// A single-row result array is indexed along its columns; any other array must
				// have exactly one column. For example, a 1x4 array at position 2 returns element
				// [0,1].
				if (Count <= 1)
				{
					Count = RuleEntity.GetLength(1);
					OneRow = true;
				}
				else if (RuleEntity.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA;

				if (Ind < 0 || Ind >= Count) return TFlxFormulaErrorValue.ErrNA;
				if (OneRow) return RuleEntity[0, Ind];
				return RuleEntity[Ind, 0];
			}

			int R2 = RuleLists.GetterRole;
			int C2 = RuleLists.Scrollable;

			// A one-row result range advances the column, and a one-column range advances the row.
			// A two-dimensional result range gives ErrNA.
			if (RuleLists.GetterRole == FactBase.GetterRole)
			{
				C2 = checked(C2 + Ind);
			}
			else if (RuleLists.Scrollable == FactBase.Scrollable)
			{
				R2 = checked(R2 + Ind);
			}
			else return TFlxFormulaErrorValue.ErrNA;

			return RuleLists.Defaulto.Adjust(RuleLists.FireMethod, R2, C2, -1, PluralName, FooValue);
		}


		/// <summary>
		/// Splits a 2-D array into its first and last row or column, each returned as a 1-row
		/// array. Tall or square arrays are split by columns and wider ones by rows. For example, a
		/// 3x2 array gives two 1x3 arrays: column 0 replaces CurrentUser as the search vector, and
		/// column 1 goes to ItemsRemoved. A null array leaves both arguments untouched.
		/// </summary>
		private static void DefineProperty(ref object[,] CurrentUser, ref object[,] ItemsRemoved)
		{
			if (CurrentUser == null) return;
			int SwapRules = 1;
			int CheckList = CurrentUser.GetLength(0);
			if (CheckList >= CurrentUser.GetLength(1))
			{
				SwapRules = 0;
				CheckList = CurrentUser.GetLength(1);
			}

			object[,] RemovedItems = new object[1, CurrentUser.GetLength(SwapRules)];
			ItemsRemoved = new object[1, CurrentUser.GetLength(SwapRules)];

			if (SwapRules == 0)
			{
				for (int MapList = 0; MapList < CurrentUser.GetLength(SwapRules); MapList = checked(MapList + 1))
				{
					RemovedItems[0, MapList] = CurrentUser[MapList, 0];
					ItemsRemoved[0, MapList] = CurrentUser[MapList, checked(CheckList - 1)];
				}
			}
			else //SwapRules == 1;
			{
				for (int ChangedList = 0; ChangedList < CurrentUser.GetLength(SwapRules); ChangedList = checked(ChangedList + 1))
				{
					RemovedItems[0, ChangedList] = CurrentUser[0, ChangedList];
					ItemsRemoved[0, ChangedList] = CurrentUser[checked(CheckList - 1), ChangedList];
				}
			}

			CurrentUser = RemovedItems;
		}


		/// <summary>
		/// Splits a reference the same way. When the row span is at least the column span, the last
		/// column becomes the result range and the second corner is moved to the first column.
		/// Otherwise the last row becomes the result and the search range shrinks to the first row.
		/// For example, rows 1-2 by columns 1-3 give result row 2 and search row 1. The second
		/// corner object is changed in place.
		/// </summary>
		private static void ReadSymbolFile(ref TCellRef ReplayFrom, ref TCellRef FloatProperty, ref TCellRef HttpResponse, ref TCellRef ChildRules)
		{
			if (ReplayFrom == null) return;
			if (Math.Abs(checked(FloatProperty.GetterRole - ReplayFrom.GetterRole)) >= Math.Abs(checked(FloatProperty.Scrollable - ReplayFrom.Scrollable)))
			{
				HttpResponse = new TCellRef(ReplayFrom.Defaulto, ReplayFrom.ProgramStart, ReplayFrom.FireMethod, ReplayFrom.GetterRole, FloatProperty.Scrollable);
				ChildRules = new TCellRef(ReplayFrom.Defaulto, ReplayFrom.ProgramStart, ReplayFrom.FireMethod, FloatProperty.GetterRole, FloatProperty.Scrollable);

				FloatProperty.Scrollable = ReplayFrom.Scrollable;
			}
			else
			{
				HttpResponse = new TCellRef(ReplayFrom.Defaulto, ReplayFrom.ProgramStart, ReplayFrom.FireMethod, FloatProperty.GetterRole, ReplayFrom.Scrollable);
				ChildRules = new TCellRef(ReplayFrom.Defaulto, ReplayFrom.ProgramStart, ReplayFrom.FireMethod, FloatProperty.GetterRole, FloatProperty.Scrollable);
				FloatProperty.GetterRole = ReplayFrom.GetterRole;
			}
		}

	}	
}
