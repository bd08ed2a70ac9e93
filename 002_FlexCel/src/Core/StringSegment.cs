/*
 * Base for tokens that carry a Connection kind and the FieldProps taken from their
 * TFunctionAndCache. On construction a token registers itself in that cache's FlagSealed store
 * when one exists, keyed by BatchSize, kind and argument count. ConditionalOr uses an HttpEncoder
 * store with the same key to reuse one token per kind instead of cloning on every request, and
 * GetCursorPos counts two tokens as equal on kind, argument count and FieldProps.
 */
using FlexCel.Core;
using System.Text.RegularExpressions;
using RandInt;

namespace FlexCel.Core
{
    internal abstract class StringSegment : TParsedToken
    {
        private Connection LogsDefault;

        [Borrower]
        protected FieldProps Prepend;

        protected StringSegment(int Amount, Connection LuisActionType, TFunctionAndCache IsBsonNull)
            :base(Amount)
        {
            LogsDefault = LuisActionType;
            Prepend = IsBsonNull.Match;

            if (IsBsonNull.FlagSealed != null) IsBsonNull.FlagSealed.PathAttribute(IsBsonNull.Match.BatchSize, LuisActionType, Amount, this);
        }

        #region Overrides
        internal override Connection TokenKind
        {
            get
            {
                return LogsDefault;
            }
        }
        /// <summary>
        /// Changes the kind in place, while ConditionalOr leaves this token as it is.
        /// </summary>
        internal override void GetPointInLine(Connection IsPublic)
        {
            LogsDefault = IsPublic;
        }

        /// <summary>
        /// A different kind is looked up first; on a miss MemberwiseClone makes a shallow copy that
        /// shares Prepend, and the copy is stored so the next request for that kind returns it.
        /// </summary>
        internal override TParsedToken ConditionalOr(Connection ShowEmails, HttpEncoder CountChanged)
        {
            if (ShowEmails == LogsDefault) return this;

            StringSegment slf;
            if (CountChanged.GetContentPath(Prepend.BatchSize, ShowEmails, this.FArgCount, out slf)) return slf;

            slf = (StringSegment)this.MemberwiseClone();

            slf.LogsDefault = ShowEmails;
            CountChanged.PathAttribute(Prepend.BatchSize, ShowEmails, this.FArgCount, slf);
            return slf;
        }

        internal override TParsedToken GetUsername()
        {
            return this;
        }
        internal FieldProps RemoveHistory()
        {
            return Prepend;
        }
        internal override bool GetCursorPos(TParsedToken ChildObject)
        {
            StringSegment f3 = ChildObject as StringSegment;
            if (f3 == null) return false;
            if (f3.LogsDefault != LogsDefault || f3.FArgCount != FArgCount || f3.Prepend != Prepend) return false;
            return true;
        }
        #endregion
    }
}
