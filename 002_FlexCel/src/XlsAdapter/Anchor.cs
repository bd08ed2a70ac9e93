/*
 * Tests one cell value against a search value fixed at construction and passes each hit to the
 * abstract ShowStats, with a flag that is true when the hit is only partial. The constructor works
 * out everything FileTouched needs: the converted value, its text and an upper-case copy, and the
 * comparison mode. FileTouched tries an exact match first: string equality for text, or Equals
 * plus CreateHandle's date-format check for other values. Unless whole-value matching is required,
 * it then searches the cell's text for the search text.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal abstract class Anchor
	{
		/// <summary>
		/// When true, string comparisons ignore case under the current culture.
		/// </summary>
		protected readonly bool CompareWith;
		/// <summary>
		/// When true, a TFormula cell is tested by its formula text rather than by the object
		/// itself.
		/// </summary>
		protected readonly bool RxArrayMember;
		/// <summary>
		/// When true, only an exact match counts and the substring search is skipped.
		/// </summary>
		protected readonly bool KeyNameHeader;
		StringComparison Precedence;
		#region Private
		protected object SchedInst;
        protected bool Serialized;
        string GlobalLogger;
        protected object Pushr8;
        protected string StreamLock;
        protected string NumLoBounds;
        protected bool FullMutex;

        internal abstract void AtomDollar4();

		internal abstract bool ShowStats(FlexCel.Core.ExcelFile Manufacture, object ViewBag, int Fulltrack, int RecoveryResult, bool ReplaceMode);


		#endregion

		#region Public
		internal Anchor(bool SelectedItem, object AllLanguages, bool MatchCaseText, bool RegisterUrl, bool ForToken)
		{
			this.FullMutex = SelectedItem;
			this.Pushr8 = AllLanguages;
            // Kept so CreateHandle can require numeric cells to carry a date or time format
            // exactly when the search value was a DateTime.
            Serialized = AllLanguages is DateTime;
			this.SchedInst = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(AllLanguages, SelectedItem);
            GlobalLogger = AllLanguages as string;
			this.CompareWith = MatchCaseText;
			if (MatchCaseText)
			{
				Precedence = StringComparison.CurrentCultureIgnoreCase;
			}
			else
			{
				Precedence = StringComparison.CurrentCulture;
			}
			
			this.RxArrayMember = RegisterUrl;
			this.KeyNameHeader = ForToken;
			
			// With no converted value the text forms stay null, so FileTouched then matches only
			// null cells and never reaches the substring search.
			if (this.SchedInst != null)
			{
				this.NumLoBounds = this.Pushr8.ToString();
				this.StreamLock = NumLoBounds.ToUpper();
			}
		}

		internal virtual bool FileTouched(FlexCel.Core.ExcelFile ExprClassName, object DefaultLocator, int ShouldRefresh, int CanShutdown)
		{
            object ObjTested = DefaultLocator;
			if (this.RxArrayMember)
			{
                FlexCel.Core.TFormula f = DefaultLocator as FlexCel.Core.TFormula;
                if (f != null)
                {
                    // A formula spanning several cells is tested only at its top-left cell, so the
                    // span gives at most one hit.
                    if (!f.Span.IsTopLeft) return false;
                    ObjTested = f.Text;
                }
			}
			if (SchedInst == null)
			{
                if (ObjTested == null) return this.ShowStats(ExprClassName, ObjTested, ShouldRefresh, CanShutdown, false);

				return false;
			}
            if (ObjTested == null) return false;
            string s;
            if (GlobalLogger != null)
            {
                s = ObjTested as string;
                if (s != null && String.Equals(s, GlobalLogger, Precedence)) return this.ShowStats(ExprClassName, ObjTested, ShouldRefresh, CanShutdown, false);
                if (KeyNameHeader) return false;
            }
            else
            {
                if (SchedInst.Equals(ObjTested) && CreateHandle(ExprClassName, ShouldRefresh, CanShutdown, ObjTested)) return this.ShowStats(ExprClassName, ObjTested, ShouldRefresh, CanShutdown, false);
                if (KeyNameHeader) return false;
            }
			// For a substring hit, the last ShowStats argument is true when the text contains the
			// search text without equalling it. For example, searching 12 in a cell holding "123"
			// passes true.
			string ObjInLower = ObjTested.ToString();
			if (CompareWith)
			{
				// Ignoring case, the search uses the upper-case copy. The comparison already
				// ignores case, so this finds the same hits as the original text.
				if (ObjInLower.IndexOf(StreamLock, StringComparison.CurrentCultureIgnoreCase) >= 0) return this.ShowStats(ExprClassName, ObjTested, ShouldRefresh, CanShutdown, !String.Equals(ObjInLower, StreamLock, StringComparison.CurrentCultureIgnoreCase));
			}
			else
			{
                if (ObjInLower.IndexOf(NumLoBounds, StringComparison.CurrentCulture) >= 0) return this.ShowStats(ExprClassName, ObjTested, ShouldRefresh, CanShutdown, !String.Equals(ObjInLower, NumLoBounds, StringComparison.CurrentCulture));
			}
			return false;
		}

        private bool CreateHandle(FlexCel.Core.ExcelFile LinkMetaData, int CanTransform, int IsFolded, object SelectionEnd)
        {
            // Only doubles are checked. A DateTime search skips numbers without a date or time
            // format, and any other search skips date-formatted numbers. Non-numeric values pass.
            if ((SelectionEnd is double))
            {
                string fmt = LinkMetaData.GetFormat(LinkMetaData.GetCellFormat(CanTransform, IsFolded)).Format;
                bool isDateTime = FlexCel.Core.TFlxNumberFormat.HasDateOrTime(fmt);
                return isDateTime == Serialized;
            }
            return true;
        }
		#endregion
	}
}
