/*
 * Routes font-lookup callbacks to handlers held in two AFunction instances: one per object
 * (AuthPrompt) and one static instance shared by every ChildClass (TableNotFound). Each Boolean
 * check reports whether either instance has the matching delegate set, and each dispatch method
 * calls the per-object delegate before the shared one, passing the stored owner as sender.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class ChildClass
	{
        [WeakRef] private object Owner;

        internal AFunction AuthPrompt;

        /// <summary>
        /// Static, so handlers set here are shared by every ChildClass and act as the fallback
        /// after AuthPrompt.
        /// </summary>
        internal static readonly AFunction TableNotFound = new AFunction();

        public ChildClass(object aOwner)
        {
             Owner = aOwner;
             AuthPrompt = new AFunction();
        }

        internal bool GetILCode()
        {
            if (TableNotFound.CommandRemove != null) return true;
            if (AuthPrompt.CommandRemove != null) return true;

            return false;
        }

        internal void GetLeaseId(GetFontDataEventArgs e)
        {
            if (AuthPrompt.CommandRemove != null)
            {
                AuthPrompt.CommandRemove(this.Owner, e);
                // Stopping on Applied lets the per-object handler settle the request without the
                // shared handler being called.
                if (e.Applied) return;
            }

            if (TableNotFound.CommandRemove != null)
            {
                TableNotFound.CommandRemove(this.Owner, e);
                if (e.Applied) return;
            }
        }

        internal bool StripQuotes()
        {
            if (TableNotFound.EventStore != null) return true;
            if (AuthPrompt.EventStore != null) return true;

            return false;
        }

        internal void ToggleBookmark(GetFontFolderEventArgs e)
        {
            if (AuthPrompt.EventStore != null)
            {
                AuthPrompt.EventStore(this.Owner, e);
                if (e.Applied) return;
            }

            if (TableNotFound.EventStore != null)
            {
                TableNotFound.EventStore(this.Owner, e);
                if (e.Applied) return;
            }
        }

        internal bool TestOrNull()
        {
            if (TableNotFound.OrderStream != null) return true;
            if (AuthPrompt.OrderStream != null) return true;

            return false;
        }

        internal void AddFieldLayout(FontEmbedEventArgs e)
        {
            if (AuthPrompt.OrderStream != null)
            {
                AuthPrompt.OrderStream(this.Owner, e);
                // Unlike the other dispatchers, this returns after the first handler found whether
                // or not it applied anything, so the shared handler runs only when AuthPrompt has
                // none.
                return;
            }
            if (TableNotFound.OrderStream != null)
            {
                TableNotFound.OrderStream(this.Owner, e);
                return;
            }
        }

		public TPdfFontFolderNotFoundAction AverageColor
		{
			get
			{
                // Zero counts as unset: a non-zero per-object value wins, then the shared one, and
                // Ignore is returned when both are zero.
                if (AuthPrompt.AssetPath != 0) return AuthPrompt.AssetPath;
                if (TableNotFound.AssetPath != 0) return TableNotFound.AssetPath;
                return TPdfFontFolderNotFoundAction.Ignore;
			}
		}
        
	}
}
