namespace FlexCel.Core
{
	/// <summary>
	/// Turns a range into a 2D value array; with SignedKey false, hidden rows and zero-width
	/// columns are left out.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	internal class PositionMode : TRangeAggregator
	{
		internal bool SignedKey;

		internal PositionMode(bool DefaultIntent)
		{
			SignedKey = DefaultIntent;
		}

		internal override bool TitleBar => true;

		internal static readonly PositionMode TheDescription = new PositionMode(true);
		internal static readonly PositionMode Amount = new PositionMode(false);

		protected static object ReadFrom(object BirthYear, bool JoinKeyword)
		{
			return TExcelTypes.ConvertToAllowedObject(BirthYear, JoinKeyword);
		}

		internal override object OnFailed(TFormulaCellContext ModuleType, string LocalTime, int TreeNodes, int UserMapper, int FlowDirection, int MenuIcon, int IncludeDeleted, int Friction, TEvalState WrappedNode, TEvaluationId DailyToken)
		{
			// Ranges over more than one sheet give the value error.
			if (TreeNodes != UserMapper) return TFlxFormulaErrorValue.ErrValue;

			if (FlowDirection == IncludeDeleted && MenuIcon == Friction)
			{
				return ReadFrom(ModuleType.Workbook.Adjust(TreeNodes, FlowDirection, MenuIcon, -1, WrappedNode, DailyToken), ModuleType.Dates1904);
			}
			else
			{
				// Normalizes the corners before the sizes below are computed from them.
				GetWikiById(ref TreeNodes, ref UserMapper, ref FlowDirection, ref MenuIcon, ref IncludeDeleted, ref Friction);

				var ColOffset = 0;
				int FinalRow = 0;
				System.Collections.Generic.Dictionary<int, int> OffsetCache = null;
				if (!SignedKey)
				{
					OffsetCache = new System.Collections.Generic.Dictionary<int, int>();
					for (int i = MenuIcon; i <= Friction; i = checked (i + 1))
					{
						if (ModuleType.Workbook.GetColWidth(TreeNodes, i, true) == 0)
						{
							// Maps each hidden column's offset from the first column to the shift
							// of later columns; ColOffset ends as minus the hidden count, e.g. 2
							// hidden of 5 columns leaves 3.
							OffsetCache[i - MenuIcon] = ColOffset;

							ColOffset--;
						}
					}
				}

				var Ret = checked(new object[IncludeDeleted - FlowDirection + 1, Friction - MenuIcon + 1 + ColOffset]);
				var RowCount = ModuleType.Workbook.GetRowCount(TreeNodes);

				for (int r = FlowDirection; r <= IncludeDeleted; r = checked (r + 1))
				{
					// Rows past the sheet's last used row hold nothing, so the loop stops early
					// and those result rows stay null.
					if (r > RowCount) break; //just to avoid checking all the rows

					if (!SignedKey && ModuleType.Workbook.GetRowHeight(TreeNodes, r, true) == 0)
					{
						// Each hidden row moves later rows up one slot; FinalRow ends as minus the
						// hidden row count.
						FinalRow--;
						continue;
					}

					int OffsetBefore = ColOffset;
					int LastCol = Friction + 1;
					// Walks stored cells right to left so OffsetBefore always holds the shift of
					// the nearest hidden column to the left of the current one.
					for (int c = ModuleType.Workbook.ColToIndex(TreeNodes, r, Friction); c > 0; c = checked (c - 1))
					{
						int ActualCol = ModuleType.Workbook.ColFromIndex(TreeNodes, r, c);
						if (ActualCol > Friction || ActualCol == 0) continue; //col 0 might be retrieved by ColFromIndex, exclude this case.
						if (ActualCol < MenuIcon) break;

						int Offset;
						if (!SignedKey)
						{
							for (int HiddenCol = ActualCol; HiddenCol < LastCol; HiddenCol++)
								if (OffsetCache.TryGetValue(HiddenCol - MenuIcon, out Offset)) { OffsetBefore = Offset; break; }
							LastCol = ActualCol;
							if (OffsetCache.ContainsKey(ActualCol - MenuIcon))
							{
								// A hidden column takes no cell but sets the shift for the columns
								// to its left.
								continue;
							}
						}
						checked
						{
							Ret[r - FlowDirection + FinalRow, ActualCol - MenuIcon + OffsetBefore] = ReadFrom(ModuleType.Workbook.Adjust(TreeNodes, r, ActualCol, c, WrappedNode, DailyToken), ModuleType.Dates1904);

						}
					}
				}

				// The array was sized before hidden rows were known, so it is trimmed by FinalRow
				// rows.
				if (FinalRow != 0) return ArrayLong(Ret, FinalRow);
				return Ret;
			}
		}

		private object ArrayLong(object[,] AssertMessage, int AllMemberMaps)
		{
			// Only the first rows are copied; trailing rows, left over after hidden rows shifted
			// up, are dropped.
			var OutList = new object[checked (AssertMessage.GetLength(0) + AllMemberMaps), AssertMessage.GetLength(1)];

			for (int r = 0; r < OutList.GetLength(0); r = checked (r + 1))
			{
				for (int c = 0; c < OutList.GetLength(1); c = checked (c + 1))
				{
					OutList[r,c] = AssertMessage[r,c];
				}
			}
			return OutList;
		}
		/// <summary>
		/// Adds one value to a single row or column: IsDelegate 0 appends it, 1 prepends it by
		/// shifting each item one place; a 2D array gives the value error.
		/// </summary>
		private static object DependencyFor(object[,] AFloat, object FaultedMessage, int IsDelegate)
		{
			var Width1D = AFloat.GetLength(1) == 1;
			var Height1D = AFloat.GetLength(0) == 1;
			if (Width1D)
			{
				object[,] LeftOp = new object[checked (AFloat.GetLength(0) + 1), 1];
				for (int i = 0; i < checked (LeftOp.GetLength(0) - 1); i = checked (i + 1)) 
				{
					LeftOp[checked (i + IsDelegate), 0] = AFloat[i, 0];
				}
				if (IsDelegate == 0)
					LeftOp[checked (LeftOp.GetLength(0) - 1), 0] = FaultedMessage;
				else
					LeftOp[0, 0] = FaultedMessage;

				return LeftOp;
			}
			if (Height1D)
			{
				object[,] LeftOp = new object[1, checked (AFloat.GetLength(1) + 1)];
				for (int i = 0; i < checked (LeftOp.GetLength(1) - 1); i = checked (i + 1)) 
				{
					LeftOp[0, checked (i + IsDelegate)] = AFloat[0, i];
				}
				if (0 == IsDelegate)
					LeftOp[0, checked (LeftOp.GetLength(1) - 1)] = FaultedMessage;
				else
					LeftOp[0, 0] = FaultedMessage;

				return LeftOp;
			}
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Copies two arrays into the destination; TenantType picks the axis they are joined along
		/// and RegisterText whether SourceTypes is read transposed.
		/// </summary>
		[return: Alias("TSingleFormulaValue")]
		private static void CancelStart(
			ref object[,] AnotherThing,
			object[,] SourceTypes, 
			object[,] Component1, int RegisterText, 
			int TenantType)
		{
			int column2 = checked(1 - RegisterText);
			var row2 = checked(1 - TenantType);
			for (int r1 = checked(Component1.GetLength(TenantType) - 1); r1 >= 0; r1 = checked(r1 - 1))
			{
				int rn2 = Component1.GetLength(row2);
				for (int rn = checked(rn2 - 1); rn >= 0; rn = checked(rn - 1))
				{
					int r = TenantType == 0 ? r1 : rn;
					int c = TenantType == 0 ? rn : r1;
					var val1 = TenantType == 0 ? Component1[r1, rn] : Component1[rn, r1];

					AnotherThing[r, c] = val1;
				}
				for (int r2 = checked(SourceTypes.GetLength(column2) - 1); r2 >= 0; r2 = checked(r2 - 1))
				{
					// SourceTypes goes after the rn2 items from Component1 on the joined axis.
					int r = TenantType == 0 ? r1 : checked(r2 + rn2);
					int c = TenantType == 0 ? checked(r2 + rn2) : r1;
					var val1 = RegisterText == 0 ? SourceTypes[r1, r2] : SourceTypes[r2, r1];

					AnotherThing[r,c] = val1;
				}

			}
		}

		/// <summary>
		/// Joins two values or arrays; two scalars become a 2x1 column with NameStyle first.
		/// </summary>
		internal override object CopyDatabase(object SortFly, object NameStyle, bool InstanceCache)
		{
			var LeftMatrix = SortFly as object[,];
			var RightMatrix = NameStyle as object[,];

			if (LeftMatrix == null)
			{
				if (RightMatrix == null)
				{
					return new object[,]{{NameStyle}, {SortFly}};
				}
				else
				{
					return DependencyFor(RightMatrix, SortFly, 0);
				}
			}
			else
			{
				if (RightMatrix == null)
				{
					return DependencyFor(LeftMatrix, NameStyle, 1);
				}
				else
				{
					// Shapes are tried in order: equal row counts join side by side, but two single
					// columns go one below the other, as a single value joins a column.
					if (RightMatrix.GetLength(0) == LeftMatrix.GetLength(0) && (LeftMatrix.GetLength(1) > 1 || RightMatrix.GetLength(1) > 1))
					{
						object[,] Dest1 = new object[LeftMatrix.GetLength(0), checked(LeftMatrix.GetLength(1) + RightMatrix.GetLength(1))];
						CancelStart(ref Dest1, LeftMatrix, RightMatrix, 0, 0);
						return Dest1;
					}
					if (RightMatrix.GetLength(1) == LeftMatrix.GetLength(1))
					{
						object[,] Dest2 = new object[checked(LeftMatrix.GetLength(0) + RightMatrix.GetLength(0)), LeftMatrix.GetLength(1)];
						CancelStart(ref Dest2, LeftMatrix, RightMatrix, 1, 1);
						return Dest2;
					}
					if (RightMatrix.GetLength(1) == LeftMatrix.GetLength(0))
					{
						object[,] Dest = new object[checked(LeftMatrix.GetLength(1) + RightMatrix.GetLength(0)), RightMatrix.GetLength(1)];
						CancelStart(ref Dest, LeftMatrix, RightMatrix, 0, 1);
						return Dest;
					}
					if (RightMatrix.GetLength(0) == LeftMatrix.GetLength(1))
					{
						object[,] Dest = new object[RightMatrix.GetLength(0), checked(LeftMatrix.GetLength(0) + RightMatrix.GetLength(1))];
						CancelStart(ref Dest, LeftMatrix, RightMatrix, 1, 0);
						return Dest;
					}

					// Arrays that share no dimension cannot be joined.
					return TFlxFormulaErrorValue.ErrValue;

				}
			}
		}

		internal override object Test1747Case2(object[,] NextActionTime)
		{
			return NextActionTime;
		}
	}
}
