/*
 * Holds a list of T and sets StatsPeriodCmd to 1 whenever the list changes or a batch edit
 * (ToHashtable, AtomDollar1, FakeModule) is passed to its items; nothing here sets it back.
 * TestMaxUtc and MakeVariable call one item method when no range is given and another when one is.
 * MakeVariable sums those results in a long. MoveToBlob appends the JsonToken.MessageEvent result
 * for each of another list's items.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NewLineFinder<T> where T: JsonToken
		
		{
		#region Fields
		protected List<T> Quality;
		internal int StatsPeriodCmd;
		#endregion

		#region Constructors
		internal NewLineFinder()
			{
			Quality = new List<T>();
			}
		#endregion

		#region Methods

		internal void GuidTest(T Renderer)
			{
			StatsPeriodCmd = 1;
			Quality.Add(Renderer);
			}

		
		internal void SetDefault(int PlaParent, T WriteTimeout)
			{
			StatsPeriodCmd = 1;
			Quality.Insert(PlaParent, WriteTimeout);
			}

		protected void AddUIElement(T ContextKey, int TotalTime)
			{
			Quality[TotalTime] = ContextKey;
			StatsPeriodCmd = 1;
			}

		internal T this[int SchedulerName]
			{
			get
				{
				return Quality[SchedulerName];
				}
			set
				{
				AddUIElement(value, SchedulerName);
				}
			}

		internal int Prepend
			{
			get {return Quality.Count;}
			}

		

		internal void ReadFooter()
			{
			StatsPeriodCmd = 1;
			Quality.Clear();
			}

		internal void WhenShutdown(int SmallThumbnail)
			{
			StatsPeriodCmd = 1;
			Quality.RemoveAt(SmallThumbnail);
			}

		internal void MoveToBlob(NewLineFinder<T> IfMatch, Wrapper3 ViewportHeight)
			{
			// Appending a list to itself is rejected through PartitionKind.ForMember with
			// ErrInternal.
			if (IfMatch.Quality==Quality)
				PartitionKind.ForMember(XlsErr.ErrInternal);

			StatsPeriodCmd = 1;

			for (int i = 0; i < IfMatch.Prepend; i++)
                {
				// Each item goes through JsonToken.MessageEvent with ViewportHeight before
				// GuidTest appends it, which sets the flag again for each item.
				GuidTest((T)JsonToken.MessageEvent(IfMatch[i], ViewportHeight));

				}
			}


		internal void TestMaxUtc(TypeTuple ParsedName, HostLogger NullOne, TXlsCellRange EntityType)
			{
			if (EntityType == null)
				{
				Search2(ParsedName, NullOne);
				return;
				}
			TableTraffic(ParsedName, NullOne, EntityType);
			}
		
		private void Search2(TypeTuple CurrentView, HostLogger OperationType)
			{
			// The count is read once before the loop, so items added during AddIssue are not
			// visited.
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].AddIssue(CurrentView, OperationType);

			}

		private void TableTraffic(TypeTuple AsByteArray, HostLogger ShowEndOfLine, TXlsCellRange PaddingBottom)
			{
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].TestDeepClone(AsByteArray, ShowEndOfLine, PaddingBottom);
			}

		internal long MakeVariable(TXlsCellRange BestFriend)
			{
			if (BestFriend == null) return Inequality();
			return TestBool(BestFriend);
			}

		private long Inequality()
			{
			// Accumulated in a long; an empty list returns 0.
			long CalcDependency = 0;
			int np = Prepend;
			for (int i = 0; i < np; i++)
				CalcDependency += this[i].DataTypesTest();
			return CalcDependency;
			}

		private long TestBool(TXlsCellRange LayoutNames)
			{
			long CalcDependency = 0;
			int np = Prepend;
			for (int i = 0; i < np; i++)
				CalcDependency += this[i].GetLocation(LayoutNames);
			return CalcDependency;
			}


		/// <summary>
		/// Marks the list changed, then passes the range edit and all its parameters to each item's
		/// TryGetHistory.
		/// </summary>
		internal void ToHashtable(TXlsCellRange Boolean1, int RatingsCount, int LastSegment, int SomeBool, int BytesReceived, TRangeCopyMode HasImage, TFlxInsertMode SomeValuefff, Wrapper3 LBraceToken)
			{
			StatsPeriodCmd = 1;
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].TryGetHistory(Boolean1, RatingsCount, LastSegment, SomeBool, BytesReceived, HasImage, SomeValuefff, LBraceToken);
			}

		internal void AtomDollar1(TXlsCellRange TableEndpoint, int MethodGroup, int FormattingType, Wrapper3 TargetForm)
			{
			StatsPeriodCmd = 1;
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].BeforeRollback(TableEndpoint, MethodGroup, FormattingType, TargetForm);
			}

		internal void FakeModule(TXlsCellRange IsInProgress, int ILOffset, int Bounds, Wrapper3 InputItems)
			{
			StatsPeriodCmd = 1;
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].AtomHat5(IsInProgress, ILOffset, Bounds, InputItems);
			}

		/// <summary>
		/// Only forwards AllowedMethods to each item's Serbian; StatsPeriodCmd is left as it is.
		/// </summary>
		internal void GetTextRun(FakeFile AllowedMethods)
			{
			int np = Prepend;
			for (int i = 0; i < np; i++)
				this[i].Serbian(AllowedMethods);
			}

		#endregion
		}
}
