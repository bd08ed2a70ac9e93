/*
 * Holds three pieces for conditional formats. OrderLine is an ordered list of BufferPage items
 * that can be sorted with HelpBuilder. ThreadSym32 is a NoCodec that evaluates a format name and
 * its arguments, looks the format up through IsExpression and applies it to its rectangle with
 * SetCellFormat. ObservedChange stores clones of ThreadSym32 objects. Its StackAlloc then pins the
 * clones added since the last call to one cell.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TOrderLine
	internal class OrderLine
	{	
		private readonly List<BufferPage> GetterCache;

		internal OrderLine()
		{
            GetterCache = new List<BufferPage>();
		}

		internal void WillFireOn(BufferPage Backend)
		{
			GetterCache.Add(Backend);
		}

		internal int Splorg 
		{
			get {return GetterCache.Count;}
		}

		internal BufferPage this[int MINUTES]
		{
			get { return GetterCache[MINUTES]; }
		}


		/// <summary>
		/// Sorts the list in place with HelpBuilder, so positions returned by the indexer change
		/// after this call.
		/// </summary>
		internal void 
			GetFlags()
		{
			HelpBuilder PageComparer = new HelpBuilder();
			GetterCache.Sort(PageComparer);
		}
	}
	#endregion

	#region TThreadSym32
	internal class ThreadSym32  : NoCodec
	{
		private IsExpression TestModel;
		private TOneCellValue YyFinal;
        TOneCellValue[] ReloadTimer;
		internal ThreadSym32(IsExpression ValueAsInt, TOneCellValue Unread, TOneCellValue Regular, TOneCellValue[]  OriginalPath, int Ruleset, int RegexType)
            :base(Unread, FragmentEffect.VimDataImpl, Ruleset, RegexType)
        {
			this.TestModel = ValueAsInt;
			YyFinal = Regular;
            ReloadTimer = OriginalPath;

		}

        /// <summary>
        /// Corners are ordered with Min and Max, so a reference written bottom-right to top-left
        /// still gives a valid rectangle. The format name comes from YyFinal and the arguments come
        /// from ReloadTimer.
        /// </summary>
        internal override void ToString2(ExcelFile OrderVersion, ValidateResult ForeignKeysSql, Charge ListStore)
			{
					

			int WaitQueueSize, MovementType, WriteRole, SomeSource;
			SpecTestDivInt(ForeignKeysSql, out WaitQueueSize, out MovementType, out WriteRole, out SomeSource);

			int Top = Math.Min(WaitQueueSize, WriteRole);
			int Left = Math.Min(MovementType, SomeSource);
			int Bottom = Math.Max(WaitQueueSize, WriteRole);
			int Right = Math.Max(MovementType, SomeSource);

			JsonScanner Scanner = new JsonScanner();
			Scanner.OutputModel = OrderVersion;
			YyFinal.FlushTest(ScopeDocument - 1, Quality - 1, 0, 0, Scanner);

			TXlsCellRange Range = new TXlsCellRange(Top, Left, Bottom, Right);
            object[] TResult = IsExpression.LogicalOrTest(OrderVersion, ScopeDocument - 1, Quality - 1, 0, 0, ReloadTimer);
            HiPerfTimer Pv = TestModel.TestReverse(FlexCel.Core.RavenSnapshot.AssertHelper(Scanner.TestLogger), OrderVersion, Range, TResult);
		
			// Nothing is applied when DeleteFold1 returns false. A format with no WordBuilder uses
			// the plain SetCellFormat overload. Otherwise WordBuilder and Unfold are passed as
			// well.
			if (Pv.WordBuilder == null)
			{
				if (Pv.DeleteFold1())
				{
					OrderVersion.SetCellFormat(Top, Left, Bottom, Right, Pv.ShowSteps(OrderVersion));
				}
			}
			else
			{

				if (Pv.DeleteFold1())
				{
					OrderVersion.SetCellFormat(Top, Left, Bottom, Right, Pv.ReadTask(OrderVersion), Pv.WordBuilder, Pv.Unfold);
				}
			}



		}

		/// <summary>
		/// Makes a shallow copy, so the clone shares YyFinal, ReloadTimer, FindStore and TestModel
		/// with the original.
		/// </summary>
		internal ThreadSym32 IsSigned()
		{
            ThreadSym32 Result = (ThreadSym32)MemberwiseClone();
			return Result;
		}

		internal void CastTest(int Mapped1, int Copyright)
		{
            AdapterFactory = Mapped1;
            AppSettings = Mapped1;
            ColumnContext = Copyright;
            FloatingWindow = Copyright;
		}

		/// <summary>
		/// Applies the format shifted by IsMain rows and CommandLine columns, with no Charge to
		/// report to.
		/// </summary>
		internal void ShortDateTest(ExcelFile DataTypeId, int IsMain, int CommandLine)
		{
            ToString2(DataTypeId, new ValidateResult(IsMain, CommandLine, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Disposes the format-name value and each argument value, then lets the base class release
		/// FindStore.
		/// </summary>
		protected override void Dispose (bool Rocket)
		{
			if (Rocket)
			{
				if (YyFinal != null) YyFinal.Dispose();
				YyFinal = null;

                if (ReloadTimer != null)
                {
                    for (int I = 0; I < ReloadTimer.Length; I++)
                    {
                       if (ReloadTimer[I] != null) ReloadTimer[I].Dispose();
                    }

                    ReloadTimer = null;
                }
			}
			base.Dispose (Rocket);
		}

	}
	#endregion

	#region TConditionalFormattingList
	internal class ObservedChange : IEnumerable<ThreadSym32>
    {
        private readonly List<ThreadSym32> RetryContent;
		/// <summary>
		/// Index of the first clone that StackAlloc has not yet positioned.
		/// </summary>
		private int SuperTypes;

		#region Create & Destroy
		internal ObservedChange()
		{
			RetryContent = new List<ThreadSym32>();
			SuperTypes = 0;
		}

		#endregion
		internal void OnMouseUp (ThreadSym32 LastEvent)
		{
			RetryContent.Add(LastEvent.IsSigned());
		}

		/// <summary>
		/// Only clones added since the last call are moved. For example, with 5 items and
		/// SuperTypes at 3, items 3 and 4 are set and SuperTypes becomes 5. A second call with
		/// nothing added changes nothing.
		/// </summary>
		internal void StackAlloc(int GitVersion, int OpenCount)
		{
			int ToR = RetryContent.Count;
			for (int I = SuperTypes; I < ToR; I++)
			{
				RetryContent[I].CastTest(GitVersion, OpenCount);
			}
			SuperTypes = ToR;
		}


		#region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return RetryContent.GetEnumerator();
        }

		IEnumerator<ThreadSym32> IEnumerable<ThreadSym32>.GetEnumerator()
		{
            return RetryContent.GetEnumerator();
		}




		#endregion
	}

	#endregion
}
