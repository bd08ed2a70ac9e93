/*
 * Writes a file through the subclass's FindOrders, choosing whether an existing file may be
 * replaced, and can swallow one specific I/O error raised while opening the file.
 */
using FlexCel.Core;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlexCel.Render
{
	abstract class UserValidator
	{
		internal void SwitchMode1(bool TokenSecret, bool DispatchIntent, string IsUnrealized)
		{
			bool FailedLogin = false;
			try
			{
				FileMode mode = FileMode.CreateNew;
				if (DispatchIntent) mode = FileMode.Create;

				using (FileStream fs = new FileStream(IsUnrealized, mode, FileAccess.Write, FileShare.None))
				{
					FailedLogin = true;
					FindOrders(fs);
				}
			}
			catch (IOException ex)
			{
				// An error is swallowed only when both flags are true, it came before the stream
				// opened, ToDefinition returns true and the HRESULT matches the code below; it is
				// then traced if tracing is on.
				if (!TokenSecret || !DispatchIntent) throw;
				if (FailedLogin) throw; //don't try to catch exceptions if we are writing the file.

				if (!WriteEvents.ToDefinition()) throw;

				if (IListSmokeTest(ex)) throw;

				if (FlexCelTrace.HasVariables) FlexCelTrace.TestNotEquals(new THtmlSaveSharingViolationError(ex.Message, IsUnrealized));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool IListSmokeTest(IOException RenewalDate)
		{
			int num = 0;
			try
			{
				num = Marshal.GetHRForException(RenewalDate);
			}
			catch (SecurityException)
			{
			}

			if (num != -2147024864) return true;

			return false;
		}

		protected abstract void FindOrders(Stream HeaderView);
	}
}
