/*
 * Holds a report's data sources in a dictionary keyed by name without regard to case, each wrapped
 * as an AttrRegRel. The adders (SetOffsets, GetConventions, GetYFromValue, TryCreateJoin) first
 * pass the name through OnDeleteImage, which, only when the constructor flag is set, calls
 * ParseFalse on the old entry and removes it before the new one is stored. FindPath, GoToNextNode
 * and Dispose apply ParseFalse to all or some entries under that same flag.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;
#endregion


namespace FlexCel.Report
{
    #region LeafDerived

    /// <summary>
    /// A class to store all the data sources used in a report, keyed by name (case insensitive).
    /// </summary>
    internal class LeafDerived: IDisposable
    {
        #region Private
        /// <summary>
        /// Gates every ParseFalse call; when false, entries are simply overwritten or cleared.
        /// </summary>
        private bool fRestartIndex;
        private Dictionary<string, AttrRegRel> fSources;
	private ObservedChange fWarnings;

		#endregion

        #region Overrides

		/// <summary>
		/// Initializes a new instance of the LeafDerived class.
		/// </summary>
		/// <param name="KeepAllRecordsActive">When true, the data sources are released when they are removed or replaced.</param>
		/// <param name="Warnings">Where to send warnings.</param>
        internal LeafDerived(bool KeepAllRecordsActive, ObservedChange Warnings)
        {
			fRestartIndex = KeepAllRecordsActive;
			// OrdinalIgnoreCase makes "Orders" and "ORDERS" the same key, so adding either
			// replaces the other.
			fSources = new Dictionary<string, AttrRegRel>(StringComparer.OrdinalIgnoreCase);
			fWarnings = Warnings;
		}

        #endregion

        #region Internal
        internal void FindPath()
        {
            if (fRestartIndex)
            {
                foreach (var s in fSources.Values)
                {
                    s.ParseFalse();
                }
            }
            // Clears even when the flag is false, without calling ParseFalse in that case.
            fSources.Clear();
        }

        internal void GoToNextNode()
        {
            if (!fRestartIndex) return;
            // Keys are copied first because OnDeleteImage can remove entries during the loop.
            foreach(string key in new List<string>(fSources.Keys))
            {
                OnDeleteImage(key, true);
            }
        }

        private void OnPostScavenge(string WrapParameter)
        {
            OnDeleteImage(WrapParameter, false);
        }

		/// <summary>
		/// Undo true removes only IsFixed entries; Undo false also removes IncrementValue entries.
		/// An entry matching neither stays here, and the adders then overwrite it.
		/// </summary>
		private void OnDeleteImage(string EqualValue, bool Undo)
		{
            if (!fRestartIndex) return;
            AttrRegRel oldfds = this[EqualValue];
            if (oldfds != null)
            {
                // Parsed as IsFixed || (!Undo && IncrementValue).
                if (oldfds.IsFixed || !Undo && oldfds.IncrementValue)
                {
                    oldfds.ParseFalse();
                    fSources.Remove(EqualValue);
                }
            }
		}

        internal void SetOffsets(string RankCode, DataTable Employee, bool MyName)
        {
	        OnPostScavenge(RankCode);
			// A bare table gets empty filter and sort strings.
			this.fSources[RankCode] = new AttrRegRel(RankCode, new FlexCel.Core.SanityCheck2(RankCode, null, Employee, MyName), "", "", "", true, MyName, fWarnings);
        }

 		internal void GetConventions(string IsHoisted, DataView IsNoMangle, bool SegmentCount)
        {
            OnPostScavenge(IsHoisted);
            // Keeps the view's RowFilter and Sort but wraps its underlying Table.
            this.fSources[IsHoisted] = new AttrRegRel(IsHoisted, new FlexCel.Core.SanityCheck2(IsHoisted, null, IsNoMangle.Table, SegmentCount), 
                IsNoMangle.RowFilter, IsNoMangle.Sort, "", true, SegmentCount, fWarnings);
        }

        internal void GetYFromValue(string TokenPosition, AttrRegRel Component2)
        {
			OnPostScavenge(TokenPosition);
			this.fSources[TokenPosition] = Component2;
		}

		internal void TryCreateJoin(string UnitPrice, VirtualDataTable IsNative, bool CanUndo)
        {
            OnPostScavenge(UnitPrice);
            this.fSources[UnitPrice] = new AttrRegRel(UnitPrice, IsNative, "", "", "", CanUndo, CanUndo, fWarnings);
        }

        internal AttrRegRel this[string CompletionTime]
        {
            get 
            {
                AttrRegRel Result = null;
                // Returns null rather than throwing for an unknown name.
                if (fSources.TryGetValue(CompletionTime, out Result))
                    return Result;
                else
                    return null;
            }
        }

		internal int OrderDetails
        {
			get
			{
				return fSources.Count;
			}
           
        }
		#endregion

		#region IDisposable Members

		/// <inheritdoc/>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Entries are not removed from the dictionary here.
				if (fRestartIndex)
				{
					foreach (var s in fSources.Values)
					{
						s.ParseFalse();
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// The list of all datasources.
		/// </summary>
		public Dictionary<string, AttrRegRel>.ValueCollection Guilty
		{
			// A live view: later additions and removals show through it.
			get { return this.fSources.Values; }
		}
	}

    #endregion

}
