/*
 * Keeps formula cells in a doubly linked list, with HandlerAMock pointing back, ObjectArray
 * pointing forward, and First and Last marking the ends. Adding appends at Last and removing
 * relinks the neighbours in constant time. Every other method walks the list from First, passing
 * range and recalculation work to each cell. StaticProperty recalculates all cells, then repeats
 * the circular ones until they settle.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Registrations
	{
		#region Fields (2) 

		private CommandB First;
		private CommandB Last;

		#endregion Fields 

		#region Constructors (1) 

		internal Registrations()
		{
			First = null;
			Last = null;
		}

		#endregion Constructors 

		#region Methods (14) 

		public void PutCodePage(CommandB aW)
		{
			// The new cell becomes the tail, so its forward link is cleared and its back link is
			// the old tail.
			aW.HandlerAMock = Last;
			aW.ObjectArray = null;

			if (First == null) First = aW;
			if (Last != null) Last.ObjectArray = aW;
			Last = aW;
		}

		/// <summary>
		/// A cell with no predecessor was First and one with no successor was Last; the removed
		/// cell keeps its own links.
		/// </summary>
		public void ReadInternal(CommandB v)
		{
			if (v.HandlerAMock == null)
				First = v.ObjectArray;
			else
				v.HandlerAMock.ObjectArray = v.ObjectArray;

			if (v.ObjectArray == null)
				Last = v.HandlerAMock;
			else
				v.ObjectArray.HandlerAMock = v.HandlerAMock;
		}

		public void AssignNewAlias()
		{
			First = null;
			Last = null;
		}

		internal void LoadMenu(TXlsCellRange range, int SearchOption, JValue Creator)
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.GetRowType(r.ReportErrors, range, SearchOption, 0, Creator);
			}
		}

		public TCellAddress[] DrawEllipse()
		{
			List<TCellAddress> addresses = new List<TCellAddress>();
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				// Stored row and column are zero-based; the returned addresses add 1 to each.
				if (r.PreviewLink != null) addresses.Add(new TCellAddress(r.ReportErrors + 1, r.FWasInlined + 1));
			}

			return addresses.ToArray();
		}

		internal void GetMappers(TXlsCellRange range, int offset, JValue Creator)
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.GetRowType(r.ReportErrors, range, 0, offset, Creator);
			}
		}




		internal void GetTicks(TXlsCellRange range, int StartMode, int Count, JValue Creator)
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.GetMemberNames(range, StartMode, Count, Creator);
			}
		}

		internal void SetFieldRVA(JValue Creator)
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.GetMetaInfo(Creator);
			}
		}


		public void StaticProperty(OpenCommand box, ExcelFile xls, int i)
		{
			// MonoPowered holds a fresh MemberType for the whole recalculation and is cleared in
			// finally, even when a cell throws.
			xls.MonoPowered = new MemberType();
			try
			{
				List<CommandB> lstCircRefCells = null;
				if (xls != null && xls.OptionsRecalcCircularReferences) lstCircRefCells = new List<CommandB>();
				for (CommandB r = First; r != null; r = r.ObjectArray)
				{
					if (xls != null) xls.TryCreateJoin(new TCellAddress(xls.GetSheetName(i), r.ReportErrors + 1, r.FWasInlined + 1, false, false));

					BooleanAuto HasCircularReferences = new BooleanAuto();
					CommandB prev = r.HandlerAMock;
					r.WrapPong(box, xls, i, HasCircularReferences, default(StubHandler));
					// After this, r is reset to the node now following prev, or to First when
					// there was none. The loop's advance step then moves past it, so the walk
					// follows the list as it stands after the calculation.
					if (HasCircularReferences.Impersonation && lstCircRefCells != null) lstCircRefCells.Add(r);

					//Cache the previous cell here, as at this point an udf might have recalculated or deleted cells in the list.
					if (prev == null)
						r = First; //start again, in case any cells have been updated.
					else
						r = prev.ObjectArray;
				}

				if (lstCircRefCells != null && lstCircRefCells.Count != 0)
				{
					int iterations = xls.OptionsRecalcMaxIterations;
					double MaxChange = xls.OptionsRecalcMaxChange;
					// The first full pass counts as one iteration, so with a maximum of 100 the
					// circular cells are rerun at most 99 more times, stopping early once every
					// change is within MaxChange.
					for (int j = 0; j < iterations - 1; j++)
					{
						bool MaxChangeOk = true;
						for (int ix = 0; ix < lstCircRefCells.Count; ix++)
						{
							BooleanAuto HasCircularReferences = new BooleanAuto();
							object OriginalResult = lstCircRefCells[ix].ContentLength;

							lstCircRefCells[ix].TestNear();
							lstCircRefCells[ix].WrapPong(box, xls, i, HasCircularReferences, default(StubHandler));
							// Only results that are numbers both before and after are compared;
							// other changes don't block stopping.
							if (OriginalResult is double)
							{
								object Result = lstCircRefCells[ix].ContentLength;
								if (Result is double)
								{
									if (Math.Abs((double)Result - (double)OriginalResult) > MaxChange) MaxChangeOk = false;
								}
							}
						}

						if (MaxChangeOk) break;
					}

				}
			}
			finally
			{
				xls.MonoPowered = null;
			}
		}

		public void AdjustTag()
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.BgraToUInt32();
			}
		}

		public void TestSetTwice()
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.GetStartLine();
			}
		}


		public void SetShowCmd()
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.RestoreFile();
				r.TestNear();
			}
		}

		public bool DeepClone()
		{
			// True when the list has any cells.
			return First != null;
		}

		internal void ExitReadLock(Statistics stats)
		{
			for (CommandB r = First; r != null; r = r.ObjectArray)
			{
				r.EnableReadAll(stats);
			}
		}
		#endregion Methods 
	}
}
