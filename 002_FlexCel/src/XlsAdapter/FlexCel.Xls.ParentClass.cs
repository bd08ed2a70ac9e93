/*
 * Holds a list of T with the limit FlushLocker and writes it as one record. CreateEventA sorts the
 * list, then writes a header with AttrRe and a size of 2 plus IsDeleted per entry, then the count,
 * then each entry's InitializeAll data. FixWhitespace writes the whole list, and SetTextLines
 * writes the stretch that SendPackage picks for a range. Both report too many entries through
 * PartitionKind and FlexCelTrace. TriggersFired and its helpers return the size that TestCanLimit
 * computes for the same count.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class ParentClass<T> : OptionType where T: Notification
		{
		#region Fields
		protected int FlushLocker;
		protected int AttrRe;
		/// <summary>
		/// True only after Fields has sorted the list; setting an item clears it, so the next
		/// TestMapUInt16 sorts again.
		/// </summary>
		protected bool Newval;
		protected System.Collections.Generic.List<T> LineTrackers;
		/// <summary>
		/// Probe reused by TestMapUInt16, which writes its Coffeescript key, so it must be assigned
		/// before any search.
		/// </summary>
		protected T TheJson = default(T);
		#endregion

		#region Constructors
		internal ParentClass(int ImportFromFile)
			{
			FlushLocker = ImportFromFile;
			Newval = false;
			LineTrackers = new System.Collections.Generic.List<T>();
			}
		#endregion

		#region Methods
		public abstract void EndChangeLease(int IntoVariable, int HmacProvider, int Accepts, bool JobGroup);

		protected void TokenizeNumber(T InfoMessages, int Iteration)
			{
			LineTrackers[Iteration] = InfoMessages;
			Newval = false;
			}

		internal T this[int InstructFile]
			{
			get
				{
				return LineTrackers[InstructFile];
				}
			set
				{
				TokenizeNumber(value, InstructFile);
				}
			}

		public Notification GenAssignLocal(int ListStore)
			{
			return (Notification)LineTrackers[ListStore];
			}


		public int JobsResumed()
			{
			return LineTrackers.Count;
			}

		internal int Append
			{
			get
				{
				// Entry count, capped at FlushLocker.
				if (LineTrackers.Count >= FlushLocker) return FlushLocker;
				return LineTrackers.Count;
				}
			}

		internal void PathFor()
			{
			LineTrackers.Clear();
			}

		internal void Fields()
			{
			LineTrackers.Sort();
			Newval = true;
			}

		/// <summary>
		/// Sorts if needed, then binary-searches with the default comparer (the null argument) for
		/// an entry keyed EraseSelection. IncludeLength gets the entry's index, or the insertion
		/// point when there is no match, and the return value says which.
		/// </summary>
		internal bool TestMapUInt16(int EraseSelection, ref int IncludeLength)
			{
			if (!Newval) Fields();

			TheJson.Coffeescript = EraseSelection;
			IncludeLength = LineTrackers.BinarySearch(0, LineTrackers.Count, TheJson, null);
			bool found = (IncludeLength >= 0);
			if (IncludeLength < 0) IncludeLength = ~IncludeLength;

			return found;
			}

		private void CreateEventA(TypeTuple RetryText, HostLogger EmitEnabled, int RegisterText, int IsWin32)
			{
			if (IsWin32 > 0)
				{
				Fields();
				int PageLen = IsWin32;

				// The size field is 2 plus IsDeleted per entry, covering the count written next
				// and one IsDeleted-long Instantiate call per entry.
				RetryText.MediaMixin2((ushort)AttrRe, (ushort)(2 + IsWin32 * Notification.IsDeleted));
				RetryText.CreateGeometry((ushort)PageLen);
				for (int i = RegisterText; i < RegisterText + IsWin32; i++)
					{
					//Some Systems (Windows Mobile 5 fail to compile this line on release mode, so it's moved here).
					
					T t = LineTrackers[i];
					RetryText.Instantiate(t.InitializeAll(), Notification.IsDeleted);
					}
				}
			}

		protected virtual void SendPackage(TXlsCellRange EpochNumber, ref int PointerAddress, ref int LineEnding)
			{
			Fields();
			// The base picks no range: FirstHPBReference becomes -1 and PageLen stays 0, so
			// CreateEventA writes nothing unless a subclass overrides this.
			PointerAddress = -1;
			}


		internal static long TestCanLimit(int Weather)
			{
			if (Weather == 0) return 0L;
			// Example: 3 entries give 6 + 3 × IsDeleted. An empty list gives 0, matching
			// CreateEventA, which writes nothing when there are no entries.
			return 6L + Weather*Notification.IsDeleted;
			}

		internal void HashAttribute(TypeTuple UseV1MD5, HostLogger NotIgnored, TXlsCellRange MinRange)
			{
			if (MinRange == null)
				{
				FixWhitespace(UseV1MD5, NotIgnored);
				return;
				}

			SetTextLines(UseV1MD5, NotIgnored, MinRange);
			}


		internal void FixWhitespace(TypeTuple SpecialChars, HostLogger GeneratedCss)
			{
			if (JobsResumed() > FlushLocker)
				{
				if (GeneratedCss.PreComments) PartitionKind.ForMember(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled)
					FlexCelTrace.ReleaseContext(new TXlsTooManyPageBreaksError(PartitionKind.AddPropertyMap(XlsErr.ErrTooManyPageBreaks), SpecialChars.Evaluated));
				}

			CreateEventA(SpecialChars, GeneratedCss, 0, Append);
			}


		internal void SetTextLines(TypeTuple SecondaryColor, HostLogger IntProperty3, TXlsCellRange PaintBrushes)
			{

			int FirstHPBReference = 0;
			int PageLen = 0;

			SendPackage(PaintBrushes, ref FirstHPBReference, ref PageLen);

			if (PageLen > FlushLocker)
				{
				if (IntProperty3.PreComments) PartitionKind.ForMember(XlsErr.ErrTooManyPageBreaks);
				else PageLen = FlushLocker;
				if (FlexCelTrace.Enabled)
					FlexCelTrace.ReleaseContext(new TXlsTooManyPageBreaksError(PartitionKind.AddPropertyMap(XlsErr.ErrTooManyPageBreaks), SecondaryColor.Evaluated));
				}

			CreateEventA(SecondaryColor, IntProperty3, FirstHPBReference, PageLen);
			}

		
		internal long TriggersFired(TXlsCellRange IsNonUserCode)
			{
			if (IsNonUserCode == null) return InsertLayer();
			return PrintTokenList(IsNonUserCode);
			}

		internal long InsertLayer()
			{
			int PageLen = Append;
			return TestCanLimit(PageLen);
			}

		internal long PrintTokenList(TXlsCellRange WhiteSpaceText)
			{
			int FirstHPBReference = 0;
			int PageLen = 0;
			SendPackage(WhiteSpaceText, ref FirstHPBReference, ref PageLen);

			if (PageLen > FlushLocker) PageLen = FlushLocker;
			return TestCanLimit(PageLen);
			}
		#endregion
		}

}
