/*
 * Sends font requests to handlers kept in two EmptyCast sets: one owned by each instance and one
 * static set shared by every CommandBuilder. Each bool method reports whether either set has a
 * handler of one kind. Each dispatch method tries the instance's handler first and passes the
 * stored Regions object as the sender.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CommandBuilder
	{
		/// <summary>
		/// Static, so a handler set here applies to all instances; it runs only after the
		/// instance's own handler.
		/// </summary>
		static internal EmptyCast CommitAck = new EmptyCast();
		[AspNetResponse]internal object Regions;
		internal EmptyCast VIRTUAL;
		public CommandBuilder(object Protocol)
		{
			Regions = Protocol;
			VIRTUAL = new EmptyCast();
		}

		internal bool GetDocumentId()
		{
			return CommitAck.Textview != null || VIRTUAL.Textview != null;
		}

		/// <summary>
		/// The shared handler runs only when the instance has no handler, or its handler leaves
		/// e.Applied false.
		/// </summary>
		internal void HideWidget(GetFontDataEventArgs e)
		{
			if (VIRTUAL.Textview != null)
			{
				VIRTUAL.Textview(Regions, e);
				if (e.Applied) return;
			}

			if (CommitAck.Textview != null)
			{
				CommitAck.Textview(Regions, e);
				if (e.Applied) return;
			}

		}

		internal bool IListContains()
		{
			return CommitAck.Behaviors != null || VIRTUAL.Behaviors != null;
		}

		internal void Freeze(GetFontFolderEventArgs e)
		{
			if (VIRTUAL.Behaviors != null)
			{
				VIRTUAL.Behaviors(Regions, e);
				if (e.Applied) return;
			}
			if (CommitAck.Behaviors != null)
			{
				CommitAck.Behaviors(Regions, e);
				if (e.Applied) return;
			}
		}

		internal bool TestCountZero()
		{
			return CommitAck.Failed != null || VIRTUAL.Failed != null;
		}

		/// <summary>
		/// Unlike the other dispatchers, this one ignores e.Applied: if the instance has a handler,
		/// the shared one never runs.
		/// </summary>
		internal void IsSassOrScss(FontEmbedEventArgs e)
		{
			if (VIRTUAL.Failed != null)
			{
				VIRTUAL.Failed(Regions, e);
				return;
			}

			if (CommitAck.Failed != null)
			{
				CommitAck.Failed(Regions, e);
				return;
			}
		}

	}
}
