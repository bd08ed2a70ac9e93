/*
 * OptionOrigin keeps a step function over integer positions as a sorted list of breakpoints.
 * ClearContent adds an amount over a position range by inserting boundary keys that inherit the
 * value before them. ActionQueue builds an evaluator once from formula text through CryptoService,
 * then evaluates it repeatedly. Before each run it writes the call's position arguments into one
 * shared context object. It can also search the evaluator's items for a cell value holding a
 * DataSet entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    class OptionOrigin
    {
		private readonly SortedList<int, int> BasePath;

	    /// <summary>
	    /// Seeds one breakpoint at TrackingCommit with value 0.
	    /// </summary>
	    public OptionOrigin(int TrackingCommit)
		{
			BasePath = new SortedList<int, int>();
			BasePath.Add(TrackingCommit, 0);

		}
		/// <summary>
		/// Adds SharedWith to every breakpoint from RebuildStatus through Passwd. It first creates
		/// breakpoints at Passwd + 1 and RebuildStatus that copy the value of the key before them,
		/// so values past Passwd stay as they were. For example, from {1:0}, (5,10,2) gives
		/// {1:0,5:2,11:0}, and then (8,12,3) gives {1:0,5:2,8:5,11:3,13:0}. A SharedWith of 0
		/// changes nothing.
		/// </summary>
		public void ClearContent(int RebuildStatus, int Passwd, int SharedWith)
		{
			if (SharedWith == 0) return;
			int L;
			// Passwd + 1 is inserted before any amount is added, so it copies the unchanged value
			// of the key before it.
			if (!BasePath.ContainsKey(checked(Passwd + 1)))
			{
				BasePath.Add(checked(Passwd + 1), 0);
                var Index = BasePath.IndexOfKey(checked(Passwd + 1));
                if (Index > 0)
                {
                    checked { BasePath[Passwd + 1] = BasePath.Values[Index - 1]; }
                }

			}
			L = 0;				

			if (!BasePath.TryGetValue(RebuildStatus, out L))
			{
				BasePath[RebuildStatus] = 0;
                var Index = BasePath.IndexOfKey(RebuildStatus);
                if (Index > 0)
                {
                    BasePath[RebuildStatus] = BasePath.Values[checked(Index - 1)];
                }

			}
			checked
			{
				BasePath[RebuildStatus] += SharedWith;
			}

		    // The loop stops at the first key beyond Passwd, at the latest the Passwd + 1 boundary
		    // added above.
		    for (int I = checked(BasePath.IndexOfKey(RebuildStatus) + 1); I < BasePath.Count; I = checked(I + 1))
		    {
			    if (BasePath.Keys[I] > Passwd) break;
				BasePath[BasePath.Keys[I]] = checked(BasePath[BasePath.Keys[I]] + SharedWith);
		    }
		}

	    /// <summary>
	    /// Returns the largest value among breakpoints at or before RowCol, not just the nearest
	    /// one, and 0 when there are none. With {1:0,5:2,8:5,11:3,13:0}, RowCol 12 gives 5 and
	    /// RowCol 4 gives 0.
	    /// </summary>
	    public int GetActionGroup(int RowCol)
		{
			if (BasePath.Count == 0) return 0;
			if (BasePath.Keys[0] > RowCol) return 0;
			int Result = BasePath.Values[0];

			for (int i = 1; i < BasePath.Count; i = checked(i+1))
			{
				if (BasePath.Values[i] > Result && BasePath.Keys[i] <= RowCol)
				{
					Result = BasePath.Values[i];
				}
			}

		    return Result;
		}

		public int AddConstructor(int I)
		{
			return BasePath.Keys[I];
		}
		
		public int FromBgr(int I)
		{
			return BasePath.Values[I];
		}

		public int IsPartialPart
		{
			get {return BasePath.Count;}
		}
	}

    class ActionQueue
    {
		readonly ReadAllEvents DbPathDescr;
		readonly DateTimeUtils Covariant;

		internal ActionQueue(string BackingField, ExcelFile OperationState, UpdateResult PageCount, FlexCelReport TypeMaps, UIRequestTools ReservedSeats)
		{
            // Formula text without the leading start-formula token gets it prepended, and null
            // text is passed on unchanged. TestCopyTo runs on the CryptoService before
            // StrongConnect returns the object that every later evaluation uses.
            if (BackingField != null)
            {
                if (!BackingField.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
                {
                    BackingField = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + BackingField;
                }
            }

			CryptoService Da = new CryptoService(OperationState, BackingField, PageCount, TypeMaps , ReservedSeats);
			// Covariant is created once for the sheet active at construction and then reused. Each
			// evaluation overwrites its six position fields, so it holds only the last call's
			// arguments.
			Covariant = new DateTimeUtils(OperationState, OperationState.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
		    Da.TestCopyTo();

			DbPathDescr = Da.StrongConnect();
	    }

		internal bool CreateForSpan(int SignUpCommand, int SelectedFont, int ErrorReason, int WithException, TextAnchorTree IsNested, int EmailAddress)
		{
		    Covariant.HandCursor = SignUpCommand;
		    Covariant.RefreshButton = SelectedFont;
		    Covariant.Select = ErrorReason;
		    Covariant.ShiftMask = WithException;
		    Covariant.SlashChar = IsNested;
		    Covariant.TypeToLog = EmailAddress;
		    // The result of ExceptionTest4 is converted with the current culture, so it must be
		    // convertible or Convert.ToBoolean throws.
		    return Convert.ToBoolean(DbPathDescr.ExceptionTest4(Covariant, new ArgModel(), new ComplexItem()), CultureInfo.CurrentCulture);
		}

	    [return: ToDoLU("TFormulaValue")]
		internal object TestMoveTo(int Conneg, int Conventions, int DatePlaced, int MetaInfo, TextAnchorTree AllModifiers, int CurrentPath)
	    {
		    Covariant.HandCursor = Conneg;
		    Covariant.RefreshButton = Conventions;
		    Covariant.Select = DatePlaced;
		    Covariant.ShiftMask = MetaInfo;
		    Covariant.TypeToLog = CurrentPath;
		    Covariant.SlashChar = AllModifiers;
		    // Same as CreateForSpan, but the raw result is returned unconverted.
		    return DbPathDescr.ExceptionTest4(Covariant, new ArgModel(), new ComplexItem());
	    }

		internal TOneCellValue IsInsert() 
		{
			// The value from ForceRetry is handed back to ExistsAsync in the finally block, both
			// on the early return and when the loop ends.
			int Stack = DbPathDescr.ForceRetry();
            try
            {
                DbPathDescr.NoPrefix();
                // Walks the items until TrySetValue3 reports true and returns the first NoLRUCache
                // whose cell value has any entry of type TValueType.DataSet. Items of other types
                // are skipped, and null is returned when none matches.
                while (!DbPathDescr.TrySetValue3())
                {
                    NoLRUCache ParameterError = DbPathDescr.FindConditions() as NoLRUCache;
                    if (ParameterError != null)
                    {
                        TOneCellValue OneCell = ParameterError.OnResponse();
						for (int i = 0; i < OneCell.GoToFileReturn; i = checked(i+1))
						{
							if (OneCell[i].NeedsRelayout == TValueType.DataSet) 
							{
								return OneCell;
							}
						}						
                    };
                }
            }
            finally
            {
                DbPathDescr.ExistsAsync(Stack);
            }
			return null;
		}

	}
}
