/*
 * Dispatches font callbacks for the object given at construction, which is passed to the handlers
 * as their first argument. Handlers on this instance (`Outgoing`) run first, then the static set
 * (`Alterations`) shared by every instance. For font data and font folder, a shared handler also
 * runs unless the instance handler set `Applied`.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FeedPage
    {
        /// <summary>
        /// Static, so handlers placed here apply to every instance that has no overriding handler
        /// of its own.
        /// </summary>
        internal static UintParser Alterations = new();

        [OneExtension]
        internal object SecondToFirst;
        internal UintParser Outgoing;

        public FeedPage(object RequiresAmount)
        {
            SecondToFirst = RequiresAmount;
            Outgoing = new UintParser();
        }

        #region ThaiAnalyzerBreakException
        internal bool GetToDoIntent()
        {
            return Alterations.Undolist != null || Outgoing.Undolist != null;
        }

        internal void CachePassword(GetFontDataEventArgs ColonToken)
        {
            if (Outgoing.Undolist != null)
            {
                Outgoing.Undolist(SecondToFirst, ColonToken);
                if (ColonToken.Applied) return;
            }

            if (Alterations.Undolist != null)
            {
                Alterations.Undolist(SecondToFirst, ColonToken);
                return;
            }
        }
        #endregion

        internal bool TestGuid()
        {
            return Alterations.BlobData != null || Outgoing.BlobData != null;
        }

        internal void IEnumToArray(GetFontFolderEventArgs ErrorMessages)
        {
            if (Outgoing.BlobData != null)
            {
                Outgoing.BlobData(SecondToFirst, ErrorMessages);
                if (ErrorMessages.Applied) return;
            }

            if (Alterations.BlobData != null)
            {
                Alterations.BlobData(SecondToFirst, ErrorMessages);
                return;
            }
        }

        internal bool AddWhitespace()
        {
            return Alterations.OpenListType != null || Outgoing.OpenListType != null;
        }

        /// <summary>
        /// Unlike the other two events, the shared embed handler runs only when the instance has
        /// none.
        /// </summary>
        internal void IndentLines(FontEmbedEventArgs Truncated)
        {
            if (Outgoing.OpenListType != null)
            {
                Outgoing.OpenListType(SecondToFirst, Truncated);
                return;
            }

            if (Alterations.OpenListType != null)
            {
                Alterations.OpenListType(SecondToFirst, Truncated);

            }
        }

        /// <summary>
        /// Takes the first action not left at `DefaultBehavior`, checking the instance set and then
        /// the shared one; if both are default, the result is `Ignore`.
        /// </summary>
        public TPdfFontFolderNotFoundAction ContentPreview
        {
            get
            {
                if (Outgoing.FSharp != TPdfFontFolderNotFoundAction.DefaultBehavior) return Outgoing.FSharp;
                if (Alterations.FSharp != TPdfFontFolderNotFoundAction.DefaultBehavior) return Alterations.FSharp;

                return TPdfFontFolderNotFoundAction.Ignore;
            }
        }
    }

    /// <summary>
    /// One set of three handler slots plus a folder-not-found action; null handlers and
    /// `DefaultBehavior` mean unset.
    /// </summary>
    internal class UintParser
    {
        internal GetFontDataEventHandler Undolist;

        internal GetFontFolderEventHandler BlobData;

        internal FontEmbedEventHandler OpenListType;

        internal TPdfFontFolderNotFoundAction FSharp;

        internal UintParser()
        {
            Undolist = null;
            BlobData = null;
            OpenListType = null;
            FSharp = TPdfFontFolderNotFoundAction.DefaultBehavior;
        }
    }
}
