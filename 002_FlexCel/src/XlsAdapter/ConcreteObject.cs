/*
 * Builds one list of IconBarManager entries per sheet while a file is read, and later attaches
 * each list to that sheet's BsonSymbol in a NullProcessor. GetTabArea opens a sheet and registers
 * its list under the WithHeader key. IsDotNet and ToCapiKeyBlob append to the newest list, or to a
 * list chosen by DoDeactivated. TestCStringId must run last: it retries queued DiscardReader
 * items, copies the lists out and renumbers ScoreThreshold values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	#region Internal Classes

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class ConcreteObject
	{
		private readonly NullProcessor LinkTo;
		/// <summary>
		/// Holds one list per GetTabArea call, in call order. Index i is copied into LinkTo[i] by
		/// TestCStringId.
		/// </summary>
		private readonly List<List<IconBarManager>> TypeCache;
		private readonly Projections EventLog;
		/// <summary>
		/// Points to the same list objects held in TypeCache, so an item added through either
		/// reference shows in both.
		/// </summary>
		private readonly Dictionary<int, List<IconBarManager>> BackButton;
		/// <summary>
		/// A list chosen by DoDeactivated for the next ToCapiKeyBlob call only. That call resets it
		/// to null.
		/// </summary>
		private List<IconBarManager> Enterprise;
        private List<DiscardReader> TestPass;
		private readonly IsNotPartial UserCallback;

		public ConcreteObject(NullProcessor ItemsSource, IsNotPartial DbTransaction)
		{
			LinkTo = ItemsSource;
			EventLog = new Projections();
            BackButton = new Dictionary<int, List<IconBarManager>>();
            TypeCache = new List<List<IconBarManager>>();
            UserCallback = DbTransaction;
		}


	    internal void GetTabArea(SurfaceDiff FormattingType)
	    {
	        UpdateReserved();
            LinkTo.ReadXmlContent(new BsonSymbol(false, null, FormattingType.ResolveView()));
            TypeCache.Add(new List<IconBarManager>());	
            // A repeated WithHeader key replaces the map entry, but both lists stay in TypeCache.
            BackButton[FormattingType.WithHeader] = TypeCache[TypeCache.Count - 1];
	    }

        internal void UpdateReserved()
	    {
	    }

        internal void TestCStringId(BigDecimal Dockerfile, Projections ToggleButton)
        {
            UpdateReserved();

            if (TestPass != null)
            {
                for (int i = 0; i < TestPass.Count; i++)
                {
                    // Passing false means an item that is still unmatched is dropped and not
                    // queued again.
                    DoDeactivated(TestPass[i], false, Dockerfile);
                }
            }

            for (int ixti = 0; ixti < LinkTo.PairwiseUnique; ixti++)
            {
                // Relies on TypeCache having an entry for every LinkTo index.
                LinkTo[ixti].TryEnd = TypeCache[ixti].ToArray();
                for (int i = 0; i < LinkTo[ixti].TryEnd.Length; i++)
                {
                    int NameIndex = LinkTo[ixti].TryEnd[i].ScoreThreshold;
                    // Only indexes into EventLog are rewritten, to the position AddSort returns in
                    // ToggleButton. Values outside 0..Changing-1 are left as they are.
                    if (NameIndex >=0 && NameIndex < EventLog.Changing)
                    {
                        bool Removed;
                        LinkTo[ixti].TryEnd[i].ScoreThreshold = ToggleButton.AddSort(EventLog[NameIndex], out Removed);
                    }
                }
            }
        }

        internal void IsDotNet(BlackVal ImportAction, DateAuto StoreColor, FlexCel.Core.TextMap ArrivalTime, BigDecimal ColumnType)
        {
            if (TypeCache.Count > 0)
            {
                TypeCache[TypeCache.Count - 1].Add(ImportAction.OnMouseDown(EventLog, ColumnType, StoreColor, ArrivalTime));
            }
        }

        internal void ToCapiKeyBlob(QualifiedType HasWarnings, DateAuto TimeoutDefault, FlexCel.Core.TextMap ILRanges, BigDecimal CallbackUrl)
        {
            List<IconBarManager> AttIds = null;
            if (Enterprise != null)
            {
                AttIds = Enterprise;
                Enterprise = null;
            }
            else
            if (TypeCache.Count > 0)
            {
                AttIds = TypeCache[TypeCache.Count - 1];
            }

            // ToTextRun runs even when there is no target list. Its result is then discarded, and
            // a null result is also ignored.
            IconBarManager Rule = HasWarnings.ToTextRun(EventLog, CallbackUrl, TimeoutDefault, ILRanges, UserCallback.LoadedSchemas);
            if (AttIds != null && Rule != null)
            {
                AttIds.Add(Rule); 
            }
        }

        internal void DoDeactivated(DiscardReader TokenUri, bool RunCount, BigDecimal PendingRequest)
        {
            List<IconBarManager> Contents;
            if (!BackButton.TryGetValue(TokenUri.StartYear, out Contents))
            {
                if (RunCount)
                {
                    if (TestPass == null) TestPass = new List<DiscardReader>();
                    TestPass.Add(TokenUri);
                }

                return;
            }

            // This is set before the index check, so the next ToCapiKeyBlob uses this list even
            // when Invoked is out of range.
            if (TokenUri.DocType)
            {
                Enterprise = Contents;
            }

            int fmla = TokenUri.Invoked;
            if (fmla < 0 || fmla >= Contents.Count)
            {
                return;
            }
            TokenUri.CreateHtml(Contents[fmla], EventLog, PendingRequest);
        }
	}
	#endregion
}
