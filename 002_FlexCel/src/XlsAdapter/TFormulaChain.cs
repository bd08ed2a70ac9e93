/*
 * Keeps a 16-bit recalculation stamp that cycles through 1 to 65534, and a doubly linked list of
 * formula records that are linked through SubHeaps (previous) and PreviewPlace (next). Records
 * join at the tail and can be unlinked from any position. Most methods walk the list from head to
 * tail and forward one call to each record. SetMetadata evaluates every record in list order. When
 * circular references are enabled, it then re-evaluates the cells that evaluation flagged until
 * their values settle. UseValue advances the shared stamp and resets the records when the stamp
 * wraps around.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct TRecalcCounter
	{
		private readonly ushort SourceProperty;

		public TRecalcCounter(ushort x)
		{
			SourceProperty = x;
		}

		/// <summary>
		/// Highest stamp value; advancing from it (or from 65535) wraps to 1.
		/// </summary>
		public const int Th32ProcessID = 65534;

		/// <summary>
		/// Returns the next stamp without changing this one, e.g. 65533 gives 65534 and 65534 gives
		/// 1, so advancing never yields 0 or 65535.
		/// </summary>
		public TRecalcCounter GetSplitValues()
		{
			if (SourceProperty >= Th32ProcessID) 
				return 1;

			return (ushort)(SourceProperty + 1);
		}

		public ushort Value {get {return SourceProperty;}}

		/// <summary>The stamp (<see cref="Value"/>), under the name the formula cells pack it by.</summary>
		public ushort f8126670b2c8940d5a7d97c0078879691 {get {return SourceProperty;}}

		/// <summary>
		/// Value equality on the raw stamp; Equals and both operators go through it.
		/// </summary>
		public bool ApplyModifiers(TRecalcCounter w)
		{
			return SourceProperty == w.SourceProperty;
		}

		public override bool Equals(object obj)
		{
			// A boxed value of any other type, or null, is never equal.
			if (!(obj is TRecalcCounter)) return false;
			return ApplyModifiers((TRecalcCounter) obj);
		}

		public override int GetHashCode()
		{
			return SourceProperty.GetHashCode();
		}

		public static bool operator ==(TRecalcCounter l, TRecalcCounter r)
		{
			return l.ApplyModifiers(r);
		}

		public static bool operator !=(TRecalcCounter l, TRecalcCounter r)
		{
			return !l.ApplyModifiers(r);
		}

		/// <summary>
		/// Lets ushort values be assigned and compared directly, as in the initializer below and
		/// the wrap test in UseValue.
		/// </summary>
		public static implicit operator TRecalcCounter(ushort x)
		{
			return new TRecalcCounter(x);
		}

	}

	///<summary>
	/// This class holds a doubly linked list of cells.
	///</summary>
	internal class TFormulaChain
	{
		/// <summary>
		/// Head of the list; null when the list is empty.
		/// </summary>
		[Borrower]private TFormulaRecord AdoQuery;
		/// <summary>
		/// Tail of the list; new records are appended after it.
		/// </summary>
		[Borrower]private TFormulaRecord PersonalRecord;
		public TRecalcCounter Lock {get {return Locker;}}

		/// <summary>
		/// Used to control recalculation. It starts on 1 and is advanced on every new recalculation.
		/// </summary>
		private TRecalcCounter Locker = (ushort)1;

		internal TFormulaChain()
		{
			AdoQuery = null;
			PersonalRecord = null;
		}


		/// <summary>
		/// Appends f at the tail, overwriting both of f's links. If the list was empty, f also
		/// becomes the head.
		/// </summary>
		public void ParseVersion(TFormulaRecord f)
		{
			f.SubHeaps = PersonalRecord;
			f.PreviewPlace = null;

			if (AdoQuery == null) AdoQuery = f;
			if (PersonalRecord != null) PersonalRecord.PreviewPlace = f;
			PersonalRecord = f;
		}

		/// <summary>
		/// Unlinks f by joining its neighbours, moving the head or tail when f is at an end; f
		/// keeps its own links. A lone record empties the list.
		/// </summary>
		public void CreateGeneric(TFormulaRecord f)
		{
			if (f.SubHeaps == null) //f is first
			{
				AdoQuery = f.PreviewPlace;
			}
			else
			{
				f.SubHeaps.PreviewPlace = f.PreviewPlace;
			}

			if (f.PreviewPlace == null) //f is last
			{
				PersonalRecord = f.SubHeaps;
			}
			else
			{
				f.PreviewPlace.SubHeaps = f.SubHeaps;

			}

		}

		/// <summary>
		/// Empties the list without clearing the links held by the records.
		/// </summary>
		public void Replace3()
		{
			AdoQuery = null;
			PersonalRecord = null;
		}


		internal void ParseGuid(TXlsCellRange potential, int limitRow, TCopyContext options)
		{
			// Each record passes its own ExpiryDate, the row limit and a column limit of 0.
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.AssertRegister(d.ExpiryDate, potential, limitRow, 0, options);
			}
		}

		/// <summary>
		/// In list order, returns the two stored coordinates plus one for each record whose EndList
		/// is set. An empty list gives an empty array.
		/// </summary>
		public TCellAddress[] HomogenizeEol()
		{
			List<TCellAddress> addr = new List<TCellAddress>();
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				if(d.EndList != null) 
					addr.Add(new TCellAddress(d.ExpiryDate + 1, d.MaxReadCount + 1));
			}
			return addr.ToArray();
		}

		internal void SignOutAll(TXlsCellRange potential, int limitCol, TCopyContext options)
		{
			// Same walk as ParseGuid, but with a row limit of 0 and the column limit.
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.AssertRegister(d.ExpiryDate, potential, 0, limitCol, options);
			}
		}

		internal void ParseRoot(TXlsCellRange potential, int limitRow, int limitCol, TCopyContext options)
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.FromRgbColor(potential, limitRow, limitCol, options);
			}
		}

		internal void EvaluateArray(TCopyContext options)
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.SwitchOverBool(options);
			}
		}
        

		internal void GetArgument(string position, string endSignature)
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.GetTopicSender(position, endSignature);
			}
		}
        
		public void SetMetadata(TCellList type, ExcelFile xls, int sheet)
		{
			// Identifier is set only for this call and cleared in the outer finally, even when
			// evaluation throws.
			xls.Identifier = new FlexCel.Core.CecilType();
			try
			{
				// Paired with Route7 in the inner finally.
				xls.SignOutCalled.InflateMembers();
				try
				{
					List<TFormulaRecord> iterationCells = null;
					if (xls.OptionsRecalcCircularReferences)
					{
						iterationCells = new List<TFormulaRecord>();
					}

					TFormulaRecord f = AdoQuery;
					FlexCel.Core.TEvalState usedVariables = new FlexCel.Core.TEvalState();
					for (; f != null; f = f.PreviewPlace)
					{
						if (xls.GetOccurrences())
						{
							TCellAddress cellAddress = new TCellAddress(xls.GetSheetName(sheet), f.ExpiryDate + 1, f.MaxReadCount + 1, false, false);
							xls.SplitScopes(cellAddress);
						}
						usedVariables.AddNamedItem();
						// The previous record is saved first, so the walk can resume from it after
						// evaluation.
						TFormulaRecord prev = f.SubHeaps;
						// The cell is calculated for itself, not for the what-if table that read it last.
						f.RunItemFunc(usedVariables.Events, usedVariables.KnownInfo, usedVariables.WrappedCommand);
						f.IsSingular(type, xls, sheet, usedVariables, new TEvaluationId(), Locker);
						// Cells are collected only when circular recalculation is enabled.
						if (usedVariables.Initiated && iterationCells != null)
						{
							iterationCells.Add(f);
						}
						// Re-reads the position through prev's current link; the loop increment
						// then steps past it.
						f = (prev != null) ? prev.PreviewPlace : AdoQuery;
						// Without this break, the increment would dereference null.
						if (f == null)
						{
							break;
						}
					}

					if (iterationCells != null && iterationCells.Count != 0)
					{
						int maxIters = xls.OptionsRecalcMaxIterations;
						double maxChange = xls.OptionsRecalcMaxChange;
						// The first pass counts as one iteration, so MaxIterations 100 allows 99
						// more passes; 1 or less allows none.
						for (int i = 0; i < maxIters - 1; i++)
						{
							bool converged = true;
							// The sums and counts of ranges kept in the pass before may hold the loop's old values.
							xls.SignOutCalled.InflateMembers();
							for (int iter = 0; iter < iterationCells.Count; iter++)
							{
								usedVariables.AddNamedItem();
								object initialValue = iterationCells[iter].TestEndMarker;
								// Each re-evaluation gets a fresh pass stamp on every sheet, so the cell
								// and the loop's cells on other sheets are computed again instead of
								// being skipped as already done.
								((XlsFile)xls).f0f2b3cb5d56b49dfab76e9dcddbd9da3.CommonHandle();
								iterationCells[iter].RunItemFunc(usedVariables.Events, usedVariables.KnownInfo, usedVariables.WrappedCommand);
								iterationCells[iter].IsSingular(type, xls, sheet, usedVariables, new TEvaluationId(), Locker);
								double iv;
								double cv;
								// Only numeric before and after values can block convergence. For
								// example, 0.5 to 0.5005 with a maximum change of 0.001 still
								// converges.
								if (FlxUtils.IsValType(initialValue, out iv) && FlxUtils.IsValType(iterationCells[iter].TestEndMarker, out cv) && Math.Abs(cv - iv) > maxChange)
								{
									converged = false;
								}
							}
							if (converged)
							{
								// Returning here still runs both finally blocks.
								return;
							}
						}
					}
				}
				finally
				{
					xls.SignOutCalled.Route7();
				}
			}
			finally
			{
				xls.Identifier = null;
			}
		}

		public void EscapeTypeName()
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.UpdateValue();
			}
		}

		public void EvenModTwoPow()
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.TestHsl();
			}
		}

		public void UseValue()
		{
			// A stamp value is reused after 65534 advances, so at the wrap each record runs
			// AsWriteAll and BuildTextMap.
			Locker = Locker.GetSplitValues();
			if (Locker == 1)
			{
				for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
				{
					d.AsWriteAll();
					d.BuildTextMap();
				}
			}
		}

		/// <summary>
		/// True when the list holds at least one record.
		/// </summary>
		public bool GetILProcessor()
		{
			return AdoQuery != null;
		}

		/// <summary>
		/// Forwards the map to every record in list order.
		/// </summary>
		internal void AsyncGetTest(TNameUsageMap target)
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.Test2142(target);
			}
		}

		/// <summary>
		/// Calls FixHoleLinkage on every record in list order.
		/// </summary>
		internal void TryWithKey()
		{
			for (TFormulaRecord d = AdoQuery; d != null; d = d.PreviewPlace)
			{
				d.FixHoleLinkage();
			}
		}
	}
}
