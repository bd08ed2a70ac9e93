/*
 * Resolves a rectangular cell range, given as a single reference value or as a kept expression,
 * into first and last row and column, sheet indices and absolute flags, then shifts the relative
 * bounds by offsets from a MongoMaxKey. The constructor resolves a one-item reference value at
 * once; any other value is stored in LineTrackers and re-resolved by each SetSaveContext call.
 * TestMonthShift tries two named-range lookups before parsing the text as one or two cell
 * addresses. Dispose releases the stored value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
   internal abstract class Customer: TImageSizeMode, IDisposable 
   {
	   #region Variables
	   [Borrower]
	   protected TOneCellValue LineTrackers;

		/// <summary>
		/// Last row and last column; the first row and column go into the base-class fields
		/// QueryOridinal and OpcodeBase.
		/// </summary>
		protected int NormalCaret;
		protected int Filesystem;
		/// <summary>
		/// Sheet indices of the first and last corner, -1 when no other sheet is named.
		/// </summary>
		protected int RequestId;
		protected int Coeff;
		/// <summary>
		/// Absolute flags for first row, first column, last row and last column; a true flag keeps
		/// that bound fixed in SetSaveContext.
		/// </summary>
		protected bool CurrentHi;
		protected bool Produced;
		protected bool Conflict;
		protected bool Users;
	   #endregion

      #region Constructors
      internal Customer(TOneCellValue IsSpecialCss, CommonSteps Factories, int Sources, int OnFailure)
         :base(Factories, 0, 0, Sources, OnFailure)
      {
         if (IsSpecialCss != null)
         {
            // A single reference is resolved now and not kept, so LineTrackers stays null.
            if (IsSpecialCss.BlobName == 1 && IsSpecialCss[0].MultiPolygon == TValueType.Reference)
            {
               TestMonthShift(IsSpecialCss);
               return;
            }

            LineTrackers = IsSpecialCss;
         }
      }

      protected void TestMonthShift(TOneCellValue HasProperties)
      {
         IndexedNode Nd = new IndexedNode();
         Nd.AllUpper = HasProperties.CurrentTable;

         HasProperties.ToProper(Mscorlib - 1, MdReuseSlot - 1, 0, 0, Nd);

		   TXlsNamedRange nr = Nd.AllUpper.GetNamedRange(Anchor.LoadLayout(Nd.HTTOPRIGHT), -1, Nd.AllUpper.ActiveSheet);
		   if (nr == null) nr = Nd.AllUpper.GetNamedRange(Anchor.LoadLayout(Nd.HTTOPRIGHT), -1, 0);

		   if (nr != null)
		   {
		      QueryOridinal = nr.Top;
            OpcodeBase = nr.Left;
            NormalCaret = nr.Bottom;
            Filesystem = nr.Right;
            // A sheet index is stored only when the range lies off the active sheet.
            if (nr.SheetIndex != Nd.AllUpper.ActiveSheet) 
            {
               RequestId = nr.SheetIndex;
               Coeff = nr.SheetIndex;
            }
            else  
            {
               RequestId = -1;
               Coeff = -1;
            }

            // A named range counts as fully relative, so all four bounds can shift.
            CurrentHi = false;
            Produced = false;
            Conflict = false;
            Users = false;
		      return;
		   }

        
         string[] ar = Anchor.LoadLayout(Nd.HTTOPRIGHT).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
         // "A1:B2" splits into two corners, while "A1" gives one part used for both corners.
         if (ar == null || ar.Length != 2 && ar.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, Anchor.LoadLayout(Nd.HTTOPRIGHT));

         TCellAddress Ad0 = new TCellAddress(ar[0]);


         if (Ad0.Sheet == null || Ad0.Sheet.Length == 0) RequestId = -1; else RequestId = HasProperties.CurrentTable.GetSheetIndex(Ad0.Sheet);
         QueryOridinal = Ad0.Row;
         OpcodeBase = Ad0.Col;
         CurrentHi = Ad0.RowAbsolute;
         Produced = Ad0.ColAbsolute;

         if (ar.Length > 1) Ad0 = new TCellAddress(ar[1]);

         // With no sheet on the second corner, it takes the first corner's sheet.
         if (Ad0.Sheet == null || Ad0.Sheet.Length == 0) Coeff = RequestId; else Coeff = HasProperties.CurrentTable.GetSheetIndex(Ad0.Sheet);
         NormalCaret = Ad0.Row;
         Filesystem = Ad0.Col;
         Conflict = Ad0.RowAbsolute;
         Users = Ad0.ColAbsolute;
      }


      protected void SetSaveContext(MongoMaxKey CacheDirectory, out int InExpression, out int MinusOne, out int IsResuming, out int ListenPrefixes)
      {
         // Re-resolving on each call picks up the current value of the kept expression.
         if (LineTrackers != null) TestMonthShift(LineTrackers);

         InExpression = MergeLayerDown;
         if (!CurrentHi)
         {
            // Example: row 5 plus DumpResponse2 3 gives 8; if SmallPrimes is 6, BufferQ is also
            // added.
            InExpression = InExpression + CacheDirectory.DumpResponse2;
            if (InExpression > CacheDirectory.SmallPrimes) InExpression = InExpression + CacheDirectory.BufferQ;
         }
         IsResuming = NormalCaret;
         if (!Conflict)
         {
            IsResuming = IsResuming + CacheDirectory.DumpResponse2;
            if (IsResuming > CacheDirectory.SmallPrimes) IsResuming = IsResuming + CacheDirectory.BufferQ;
         }

         MinusOne = FilterChain;
         if (!Produced)
         {
            MinusOne = MinusOne + CacheDirectory.ArgumentNames;
            if (MinusOne > CacheDirectory.Expect) MinusOne = MinusOne + CacheDirectory.NoAction;
         }
         ListenPrefixes = Filesystem;
         if (!Users)
         {
            ListenPrefixes = ListenPrefixes + CacheDirectory.ArgumentNames;
            if (ListenPrefixes > CacheDirectory.Expect) ListenPrefixes = ListenPrefixes + CacheDirectory.NoAction;
         }
      }

      protected virtual void Dispose(bool Disposing)
      {
	      // The kept value is released only on an explicit Dispose, not from a finalizer.
	      if (Disposing)
         {
		      if (LineTrackers != null)  LineTrackers.Dispose();
            LineTrackers = null;
         }
      }

	   public void Dispose()
	   {
		   Dispose(true);
		   GC.SuppressFinalize(this);
	   }
      #endregion


   }
}
