/*
 * Abstract report base that holds a cell area, either read at once from a cell value naming a
 * named range or cell reference, or kept as that value and read again on each use. GetTableNames
 * fills the corner rows and columns, start and end sheet indices and four absolute flags.
 * IsBaseType rereads any kept value, then shifts each non-absolute coordinate using its argument.
 * Disposing releases the kept value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class SnippetType:GuidSerializer, IDisposable
	{
		#region Fields
		protected TOneCellValue ColumnExpires;

		protected int ScopeOption;
		protected int OperationsRaw;
		protected int RootProperty;
		protected int TxtServer;
		protected bool CachedReads;
		protected bool KeyComparer;
		protected bool SampleCount;
		protected bool NegativeTab;


		#endregion

		#region Constructors

		internal SnippetType(TOneCellValue JobRoot, Authorize Context):base(Context, 0, 0
			)
		{
			if (JobRoot != null)
			{
				// A value with exactly one part whose first part has CacheEntries of 0 is read
				// here, once; any other value is kept and read on every IsBaseType call.
				if (JobRoot.SpecialChars == 1 && JobRoot[0].CacheEntries == 0)
				{
					GetTableNames(JobRoot);
				}
				else
				{
					ColumnExpires = JobRoot;
				}
			}
		}

		#endregion

		#region Protected methods

		protected void GetTableNames(TOneCellValue DataClasses)
		{
			FieldRVATable U = new FieldRVATable();
			U.HoverLogic = DataClasses.WasIdle;
			DataClasses.SetProperties(0, 0, 0, 0, U);

			TXlsNamedRange NewMembers = U.HoverLogic.GetNamedRange(MetaWrapper.LogInternal(U.Initobj), -1, U.HoverLogic.ActiveSheet);
			// If nothing is found with the active sheet, the lookup is repeated with 0 in that
			// place.
			if (NewMembers == null) NewMembers = U.HoverLogic.GetNamedRange(MetaWrapper.LogInternal(U.Initobj), -1, 0);

			if (NewMembers != null)
			{
				Exterior = NewMembers.Top;
				PushCount = NewMembers.Left;
				ScopeOption = NewMembers.Bottom;
				OperationsRaw = NewMembers.Right;
				// A range on the active sheet stores -1, the same value a cell address with no
				// sheet gets.
				if (NewMembers.SheetIndex != U.HoverLogic.ActiveSheet)
				{
					RootProperty = NewMembers.SheetIndex;
					TxtServer = NewMembers.SheetIndex;
				}
				else
				{
					RootProperty = -1;
					TxtServer = -1;
				}
				CachedReads = false;
				KeyComparer = false;
				SampleCount = false;
				NegativeTab = false;
			}
			else //There is no range with that name. Try to reference a cell.
			{
				string[] Is = MetaWrapper.LogInternal(U.Initobj).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
				// The text must split into one or two parts, start and end; any other count
				// throws.
				if (Is == null || Is.Length != 2 && Is.Length != 1) 
					FlxMessages.ThrowException(FlxErr.ErrInvalidRef, MetaWrapper.LogInternal(U.Initobj));
		
				TCellAddress Start = new TCellAddress(Is[0]);
				if (Start.Sheet == null || Start.Sheet.Length == 0)
				{
					RootProperty = -1;
				}
				else
				{
					RootProperty = DataClasses.WasIdle.GetSheetIndex(Start.Sheet);
				}

				Exterior = Start.Row;
				PushCount = Start.Col;
				CachedReads = Start.RowAbsolute;
				KeyComparer = Start.ColAbsolute;

				// With a single part, Start is reused, so the end equals the start and the area is
				// one cell.
				if (Is.Length > 1) Start = new TCellAddress(Is[1]);

				if (Start.Sheet == null || Start.Sheet.Length == 0)
				{
					// An end address with no sheet takes the start's sheet.
					TxtServer = RootProperty;
				}
				else
				{
					TxtServer = DataClasses.WasIdle.GetSheetIndex(Start.Sheet);
				}

				ScopeOption = Start.Row;
				OperationsRaw = Start.Col;
				NegativeTab = Start.RowAbsolute;
				SampleCount = Start.ColAbsolute;
			}
		}

		protected void IsBaseType(CloudTable U, out int Q, out int F, out int H, out int P)
		{
			if (ColumnExpires != null) GetTableNames(ColumnExpires);

			Q = FloatProperty;
			// Absolute coordinates stay fixed. For others, e.g. start 5 with Indexers 3 gives 8,
			// and if 8 exceeds GetByOID, IsValid is added too.
			if (!CachedReads)
			{
				Q += U.Indexers;
				if (Q > U.GetByOID) Q += U.IsValid;
			}

			H = ScopeOption;
			if (!NegativeTab)
			{
				H += U.Indexers;
				if (H > U.GetByOID) H += U.IsValid;
			}

			F = PaidDate;
			if (!KeyComparer)
			{
				F += U.ElementMap;
				if (F > U.OneToOne) F += U.DeclaringType;
			}

			P = OperationsRaw;
			if (!SampleCount)
			{
				P += U.ElementMap;
				if (P > U.OneToOne) P += U.DeclaringType;
			}
		}

		#endregion

		#region Virtuals
		protected virtual void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				if (ColumnExpires != null) ColumnExpires.Dispose();
				ColumnExpires = null;
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
    }
}
