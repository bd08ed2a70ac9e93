/*
 * Holds a list of items capped at StateMouseOver entries, sorts it lazily for lookups, and writes
 * it as one record of type IGNORE. HashLock records whether InnerPal is currently sorted:
 * IsReplica sets it, and AssertJson clears it. EscapingQuotes writes either the whole list through
 * OnActionUndone or a range through CreateBaseName, and both end in ConstructUri. ImplicitCast
 * mirrors that choice to compute the size of the written record with RoundtripCode, using the same
 * clamped counts.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region AjaxError
	/// <summary>
	/// Base class for collections of page breaks or page elements.
	/// </summary>
	/// <typeparam name="T">Type of objects inside the collection.</typeparam>
	internal abstract class AjaxError<T> : PropertyGetter where T : XshdSpan
	{
		#region Protected Members

		protected int StateMouseOver;
		protected int IGNORE;

		protected bool HashLock;
		protected List<T> InnerPal;
		#endregion

		public abstract void BehaviorFor(int dateTimeN, int fakeContainer, int boolean2, bool typeOfParsing);

		#region Private Fields
		protected T PasswordKey = default(T);
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="AjaxError&lt;T&gt;"/> class.
		/// </summary>
		internal AjaxError(int isSetter)
		{
			StateMouseOver = isSetter;

			HashLock= false;
			InnerPal = new List<T>();
		}
		#endregion
		#region Methods
		protected void AssertJson(T obj, int index)
		{
			InnerPal[index] = obj;
			// Replacing an item may break the sort order, so the next OrDefault re-sorts.
			HashLock = false;
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// Accesor to a PageBreak inside the list.
		/// </summary>
		/// <param name="logOutput"></param>
		/// <returns></returns>
		internal T this[int logOutput]
		{
			get
			{
				return InnerPal[logOutput];
			}
			set
			{
				AssertJson(value, logOutput);
			}
		}

		/// <summary>
		/// Gets one item from the Inner list.
		/// </summary>
		public XshdSpan FromXmlString(int isInvalid)
		{
			return InnerPal[isInvalid];
		}

		public int GetInsideThing()
		{
			return InnerPal.Count;
		}

		/// <summary>
		/// Gets the total number of page breaks that will be exported.
		/// </summary>
		public int GetSigningHost()
		{
			// Returns the smaller of the count and the cap; for example, 1100 items with a cap of
			// 1026 gives 1026.
			if (InnerPal.Count >= StateMouseOver)
				return StateMouseOver;

			return InnerPal.Count;
		}

		public bool ClearPages()
		{
			return InnerPal.Count > StateMouseOver;
		}
		#endregion
		#region Methods
		internal void RShiftInteger()
		{
			InnerPal.Clear();
		}

		internal void IsReplica()
		{
			InnerPal.Sort();
			HashLock= true;
		}

		internal bool OrDefault(int row, ref int index)
		{			
			// BinarySearch needs a sorted list, so an unsorted list is sorted first.
			if (!HashLock)
				IsReplica();

			// PasswordKey must already hold an instance; it is reused as the search probe and only
			// its RetryPolicy is set.
			PasswordKey.RetryPolicy = row;

			index = InnerPal.BinarySearch(0, InnerPal.Count, PasswordKey, null);

			bool found = index >= 0;
			// A miss returns the complement of the insertion point, so ~(-4) becomes 3, the index
			// where a new row would keep the order.
			if (index < 0)
				index = ~index;

			return found;
		}

		#endregion

		#region Private Methods

		private void ConstructUri(DictionaryKey eh, AstBuilder service, int ivarOffset, int count)
		{
			if (count > 0)
			{
				IsReplica();
				int listCount = count;
				// The length counts the 2-byte item count written next, plus Contact bytes for
				// each item written in the loop.
				eh.WriteLine((ushort)IGNORE, (ushort)(2 + count * XshdSpan.Contact));
				eh.WriteBlock((ushort)listCount);
				
				for (int i = ivarOffset; i < ivarOffset + count; i++)
					eh.AddReference(InnerPal[i].CreateValue(), XshdSpan.Contact);				
			}
		}


		#endregion

		#region Virtual functions
		protected virtual void FindSegment(FlexCel.Core.TXlsCellRange range, ref int headerOffset, ref int hCount)
		{
			// The base version only sorts and reports no range: headerOffset is -1 and hCount
			// stays 0, so ConstructUri writes nothing.
			IsReplica();
			headerOffset = -1;
		}
		#endregion

		#region Static Methods
		internal static long RoundtripCode(int pbc)
		{
			// An empty list writes no record, so its size is 0; otherwise 6 fixed bytes precede
			// the items.
			if (pbc == 0) return 0;

			return 6 + pbc * XshdSpan.Contact;
		}

		#endregion

		#region Internal Methods


		internal void EscapingQuotes(DictionaryKey writer, AstBuilder helper, FlexCel.Core.TXlsCellRange manualRange)
		{
			if (manualRange == null)
			{
				OnActionUndone(writer, helper);
				return;
			}
			CreateBaseName(writer, helper, manualRange);

		}



        internal void OnActionUndone(DictionaryKey writer, AstBuilder helper)
		{
			if (GetInsideThing() > StateMouseOver)
			{
				if (helper.ScopeCompleted) SimpleJob1.FromUnixTime(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled) FlexCelTrace.StoreDurably(new TXlsTooManyPageBreaksError(SimpleJob1.Route1(XlsErr.ErrTooManyPageBreaks), writer.ForeignKeysSql));
				
			}
			ConstructUri(writer, helper, 0, GetSigningHost());
		}

		internal void CreateBaseName(DictionaryKey Adress, AstBuilder PixelGrid, FlexCel.Core.TXlsCellRange BigNumber)
		{
			int headerOffset = 0;
			
			int hCount = 0;
			FindSegment(BigNumber, ref headerOffset, ref hCount);

			// If helper.ScopeCompleted is set, the error goes to SimpleJob1.FromUnixTime;
			// otherwise the range is clamped to the cap. The trace entry is stored in both cases.
			if (hCount > StateMouseOver)
			{
				if (PixelGrid.ScopeCompleted) SimpleJob1.FromUnixTime(XlsErr.ErrTooManyPageBreaks);
				else hCount = StateMouseOver;

				if (FlexCelTrace.Enabled) FlexCelTrace.StoreDurably(new TXlsTooManyPageBreaksError(SimpleJob1.Route1(XlsErr.ErrTooManyPageBreaks), Adress.ForeignKeysSql));
			}
			ConstructUri(Adress, PixelGrid, headerOffset, hCount);
		}

		internal long ImplicitCast(FlexCel.Core.TXlsCellRange range)
		{
			if (range == null) return ToScalarList();
			return TestUnaryPlus(range);
		}

		internal long ToScalarList() 
		{
			return RoundtripCode(GetSigningHost());
		}

		internal long TestUnaryPlus(FlexCel.Core.TXlsCellRange range)
		{
			int headerOffset = 0;
			
			int hCount = 0;
			FindSegment(range, ref headerOffset, ref hCount);
			
			// The count is always clamped here, so the reported size matches what CreateBaseName
			// writes when it clamps.
			if (hCount > StateMouseOver)
				hCount = StateMouseOver;

			return RoundtripCode(hCount);
		}
		#endregion
	}
	#endregion
}
