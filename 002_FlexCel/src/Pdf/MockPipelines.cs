/*
 * Routes font data, font folder and font embed requests to handlers, trying the per-instance set
 * before the static set that all instances share. Each instance passes its stored sender to every
 * handler it calls. The boolean checks report whether either set has a handler of a given kind.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MockPipelines 
	{
		/// <summary>
		/// This set is shared by every instance and is tried only after the instance's own handler.
		/// </summary>
		internal static readonly FakeSkill OnStarted = new FakeSkill();
		[WeakRef]
		private object Sender;
		internal FakeSkill Executed;
        public MockPipelines(object sender)
		{
			Sender = sender;
			Executed = new FakeSkill();

		}
		internal bool AddAssembly()
        {
			return OnStarted.OldAdapter != null || Executed.OldAdapter != null;
        }
		internal void ReadAsDecimal(GetFontDataEventArgs e)
        {
			if (Executed.OldAdapter != null)
            {
				Executed.OldAdapter(Sender, e);
				// Dispatch stops once the instance handler sets Applied; otherwise the shared
				// handler gets the same arguments.
				if (e.Applied) return;

			}

			if (OnStarted.OldAdapter != null) 
			{
				OnStarted.OldAdapter(Sender, e);
				if (e.Applied) return;

			}

		}
		internal bool KeyEquals()
		{
			return OnStarted.MethodGroup != null || Executed.MethodGroup != null;
		}
		internal void SystemType(GetFontFolderEventArgs e)
		{
			if (Executed.MethodGroup != null)
			{
				Executed.MethodGroup(Sender, e);
				if (e.Applied) return;

			}

			if (OnStarted.MethodGroup != null)
			{
				OnStarted.MethodGroup(Sender, e);
				if (e.Applied) return;

			}

		}
		internal bool GetFileType()
        {
			return OnStarted.CurrentCall != null || Executed.CurrentCall != null;
        }
		internal void ParseEmpty(FontEmbedEventArgs e)
        {
			if (Executed.CurrentCall != null)
            {
				Executed.CurrentCall(Sender, e);
				// Unlike the other dispatchers, this returns without checking Applied, so at most
				// one embed handler runs.
				return;
            }

			if (OnStarted.CurrentCall != null)
			{
				OnStarted.CurrentCall(Sender, e);
				return;
            }
        }
		public TPdfFontFolderNotFoundAction AllowOverflow
        {
			get
            {
				if (Executed.ProxyUri != TPdfFontFolderNotFoundAction.DefaultBehavior)
					return Executed.ProxyUri;

                if (OnStarted.ProxyUri != TPdfFontFolderNotFoundAction.DefaultBehavior)
					return OnStarted.ProxyUri;

                // Ignore is the result when neither set chose an action.
                return TPdfFontFolderNotFoundAction.Ignore;
            }
        }
    }
}
