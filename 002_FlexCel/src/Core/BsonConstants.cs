/*
 * Resolves a rectangular range by shifting a base reference by row and column offsets and
 * optionally resizing it to a given height and width. ApplyMisfire reads the values through
 * successive Reshow calls, applies the offsets to both corners of the base reference and checks
 * every bound. TryGetType and GetSetting3 both start from ApplyMisfire. TryGetType fills an array
 * of cell values when the evaluation flag and handler allow it, and otherwise passes the range to
 * the handler. GetSetting3 returns the range as one TCellRef or as a pair.
 */
using System;

namespace FlexCel.Core
{
	internal class BsonConstants : CSDemo
	{
		internal BsonConstants(int ViewModelType, OAuthProvider Counter5, TrampolineSym IsMapReduce) : base(ViewModelType, Counter5, IsMapReduce)
 		{
 		}

		/// <summary>
		/// Returns null on success, with the file, sheet, row and column outputs filled for both
		/// corners; any non-null result is an error for the caller to return. Reshow is called once
		/// per value read, so the order of these calls decides which value lands in which variable.
		/// </summary>
		private object ApplyMisfire(ChangePassword LightColor, DoubleOps LinesRenderer, TEvalState IsOther, CodeTimer ActiveText, out ExcelFile Tolerance, out ExcelFile IncludeGym,
		ref int Symbols, ref int Status, ref int TimeHours, ref int PeopleCustom, ref int EndTimeUtc, ref int StartDateTime)
		{
			Tolerance = null;
			IncludeGym = null;

			int DeltaCol = 0;
			// With more than four arguments a width is read. A FoodTypeInfo result leaves DeltaCol
			// at 0, which keeps the base reference's own width. An explicit 0 gives ErrRef.
			if (OldParameter > 4)
			{
				var ashow = LightColor.Reshow(LinesRenderer, IsOther, ActiveText);
				if (ashow is TFlxFormulaErrorValue)
					return ashow;

				if (!(ashow is FoodTypeInfo))
				{
					if (!NotFound.SetChildByRole(ashow, out DeltaCol, out var ret))
						return ret;

					if (DeltaCol == 0)
						return TFlxFormulaErrorValue.ErrRef;
				}
			}

			int DeltaRow = 0;
			if (OldParameter > 3)
			{
				var ashow = LightColor.Reshow(LinesRenderer, IsOther, ActiveText);
				if (ashow is TFlxFormulaErrorValue)
					return ashow;

				if (!(ashow is FoodTypeInfo))
				{
					if (!NotFound.SetChildByRole(ashow, out DeltaRow, out var ret))
						return ret;

					if (DeltaRow == 0)
						return TFlxFormulaErrorValue.ErrRef;
				}
			}


			// Each offset may arrive as an array, and only its top-left element is used.
			var o1 = LightColor.Reshow(LinesRenderer, IsOther, ActiveText);
			if (o1 is TFlxFormulaErrorValue)
				return o1;

			var a1 = o1 as object[,];
			if (a1 != null && a1.GetLength(0) > 0 && a1.GetLength(1) > 0)
				o1 = a1[0, 0];

			if (!NotFound.SetChildByRole(o1, out int Col, out var Err))
				return Err;

			var o2 = LightColor.Reshow(LinesRenderer, IsOther, ActiveText);
			if (o2 is TFlxFormulaErrorValue)
				return o2;

			var a2 = o2 as object[,];
			if (a2 != null && a2.GetLength(0) > 0 && a2.GetLength(1) > 0)
				o2 = a2[0, 0];

			if (!NotFound.SetChildByRole(o2, out int Row, out Err))
				return Err;

			//Adjust values if DeltaRow or DeltaCol are negative:
			if (DeltaCol < 0)
			{
				// A negative size counts back from the offset. Col 5 with DeltaCol -3 becomes Col
				// 3 with width 3, which covers the same columns as offsets 3 to 5.
				Col = checked(Col + (DeltaCol + 1));
				DeltaCol = Math.Abs(DeltaCol);
			}

			if (DeltaRow < 0)
			{
				Row = checked(Row + (DeltaRow + 1));
				DeltaRow = Math.Abs(DeltaRow);
			}

			TCellRef t1;
			TCellRef t2;
			object[,] UndoRecordUpdate;
			// Any result other than 255 is returned as the error.
			var Bailiff = NotFound.OnShown(LightColor, LinesRenderer, IsOther, ActiveText, out t1, out t2, out UndoRecordUpdate, false);
			if (Bailiff != (TFlxFormulaErrorValue)255) return Bailiff;

			// Both corners move by the same offsets. Each bound must lie between 1 and the maximum
			// plus one, and checked arithmetic throws on overflow instead of wrapping.
			TimeHours = checked(t1.Connection + Row);

			if (TimeHours < 1 || TimeHours > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef; 

			PeopleCustom = checked(t1.Forwarders + Col);
			if (PeopleCustom < 1 || PeopleCustom > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;
			
			EndTimeUtc = checked(t2.Connection + Row);
			// A nonzero size replaces the far corner. Start row 10 with DeltaRow 4 ends the range
			// at row 13.
			if (DeltaRow != 0) EndTimeUtc = checked(TimeHours + DeltaRow - 1);

			if (EndTimeUtc < 1 || EndTimeUtc > FlxConsts.Max_Rows + 1) return TFlxFormulaErrorValue.ErrRef;
			
			StartDateTime = checked(t2.Forwarders + Col);
			if (DeltaCol != 0) StartDateTime = checked(PeopleCustom + DeltaCol - 1);

			if (StartDateTime < 1 || StartDateTime > FlxConsts.Max_Columns + 1) return TFlxFormulaErrorValue.ErrRef;
			
			Tolerance = t1.UseProperties;
			IncludeGym = t2.UseProperties;
			Symbols = t1.Current;
			Status = t2.Current;

			return null;
		}

		internal override object TryGetType(ChangePassword Property, DoubleOps HasAutoIncPK, MisfireHandler Customer, TEvalState PathInfo, CodeTimer Elements)
		{
			int Sheet1 = 0;
			int Sheet2 = 0;
			int Row1 = 0;
			int Row2 = 0;
			int Col1 = 0;
			int Col2 = 0;
			var Err = ApplyMisfire(Property, HasAutoIncPK, PathInfo, Elements, out var Xls1, out var Xls2, ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);
			if (Err != null) return Err;
			// The range is used only when both corners lie in the same file.
			if (Xls1 != Xls2) return TFlxFormulaErrorValue.ErrValue;

			if (HasAutoIncPK.Division && !(Customer is SeatTypeName))
			{
				if (Sheet1 != Sheet2) return TFlxFormulaErrorValue.ErrValue;

				NotFound.TheActionName(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

				// The corners are normalized first, so rows 2 to 4 and columns 1 to 2 give a 3 by
				// 2 array.
				var res = new object[checked(Row2 - Row1 + 1), checked(Col2 - Col1 + 1)];
				for (int i = 0; i < res.GetLength(0); i++)
					for (int j = 0; j < res.GetLength(1); j++)
					{
						res[i, j] = Xls1.Adjust(Sheet1, checked(Row1 + i), checked(Col1 + j), -1, PathInfo, Elements);
						// Evaluation stops with ErrNA as soon as PathInfo.LoadFileSymbol is set
						// after reading a cell.
						if (PathInfo.LoadFileSymbol) return TFlxFormulaErrorValue.ErrNA;
					}

				return NotFound.CreateFolder(res);
			}

			var Deep = HasAutoIncPK.Locate();
			Deep.ChainIndex = Sheet1;
			Deep.TestOneClause(Xls1);
			return Customer.PeekUpperChar(Deep, "", Sheet1, Sheet2, Row1, Col1, Row2, Col2, PathInfo, Elements);
		}

		internal override object GetSetting3(ChangePassword FillText, DoubleOps SystemFlags, TEvalState FullSystemPath, CodeTimer ServicePoint)
		{
			int Sheet1 = 0;
			int Sheet2 = 0;
			int Row1 = 0;
			int Row2 = 0;
			int Col1 = 0;
			int Col2 = 0;
			var Err = ApplyMisfire(FillText, SystemFlags, FullSystemPath, ServicePoint, out var Xls1, out var Xls2, ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);
			if (Err != null) return Err;

			// Identical corners collapse to a single TCellRef; any other range becomes a
			// two-element array.
			if (Xls1 == Xls2 && Sheet1 == Sheet2 && Row1 == Row2 && Col1 == Col2)
				return new TCellRef(Xls1, Sheet1, Row1, Col1);

			return new[] { new TCellRef(Xls1, Sheet1, Row1, Col1), new TCellRef(Xls2, Sheet2, Row2, Col2) };
		}
	}
}
