/*
 * Dispatches callbacks to handlers held in two ValueSource objects: one per instance, and one
 * static that every instance shares. The instance source is always consulted first, and the
 * Put/Write/Test methods report whether either source holds a handler.
 */
namespace FlexCel.Pdf
{
	internal class SubSubDest
	{
		public TPdfFontFolderNotFoundAction ParentId
		{
			get
			{
				// Zero means unset, so a nonzero instance value overrides the shared one, and
				// Ignore is the fallback when both are zero.
				if (UnknownFailure.Orbital != 0) return UnknownFailure.Orbital;
				if (TheValue.Orbital != 0) return TheValue.Orbital;
				return TPdfFontFolderNotFoundAction.Ignore;
			}
		}

		[FlexCel.Core.WeakRef]
		private object CraPortTextBox;
		internal ValueSource UnknownFailure;
		internal static readonly ValueSource TheValue = new ValueSource();

		public SubSubDest(object Before)
		{
			CraPortTextBox = Before;
			UnknownFailure = new ValueSource();
		}

		internal bool PutStatus()
		{
			return TheValue.Enabled != null || UnknownFailure.Enabled != null;
		}

		internal void DeclineEvent(GetFontDataEventArgs ValueString)
		{
			if (UnknownFailure.Enabled != null) 
			{
				UnknownFailure.Enabled(CraPortTextBox, ValueString);
				// A handler that sets Applied ends the chain, so the shared handler runs only if
				// the instance one is absent or leaves Applied false.
				if (ValueString.Applied) return;
			}
			if (TheValue.Enabled != null) 
			{
				TheValue.Enabled(CraPortTextBox, ValueString);
				if (ValueString.Applied) return;
			}
		}

		internal bool WriteSymbol()
		{
			return TheValue.Implementing != null || UnknownFailure.Implementing != null;
		}

		internal void InsertAll(GetFontFolderEventArgs OutputProp)
		{
			if (UnknownFailure.Implementing != null)
			{
				UnknownFailure.Implementing(CraPortTextBox, OutputProp);
				if (OutputProp.Applied) return;
			}
			if (TheValue.Implementing != null) 
			{
				TheValue.Implementing(CraPortTextBox, OutputProp);
				if (OutputProp.Applied) return;
			}
		}

		internal bool TestUpdate()
		{
			return TheValue.AuthFailed != null || UnknownFailure.AuthFailed != null;
		}

		internal void DrawSeparators(FontEmbedEventArgs WindowSettings)
		{
			// Applied is not checked here: if an instance handler exists, it is the only one
			// called.
			if (UnknownFailure.AuthFailed != null) 
			{
				UnknownFailure.AuthFailed(CraPortTextBox, WindowSettings);
				return;
			}
			if (TheValue.AuthFailed != null) 
			{
				TheValue.AuthFailed(CraPortTextBox, WindowSettings);
				return;
			}
		}
	}
}
