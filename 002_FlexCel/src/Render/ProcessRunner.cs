/*
 * Opens a file for exclusive writing and hands the stream to the subclass's GetCORVersion. Delete4
 * swallows an IOException only when it is a sharing violation raised while opening and every
 * condition below holds.
 */
using FlexCel.Core;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FlexCel.Render
{
    abstract class ProcessRunner
    {
        internal void Delete4(bool HasParameters, bool LastContact, string IsPreserveSig)
        {
            bool IsOptionalTextWriterStreamInstance = false;
            try
            {
                FileMode Mode = FileMode.CreateNew;
                // CreateNew fails if the file exists; Create overwrites it when LastContact is
                // true.
                if (LastContact) Mode = FileMode.Create;

                using (FileStream FStream = new FileStream(IsPreserveSig, Mode, FileAccess.Write, FileShare.None))
                {
                    // Set once the file is open, so a failure while writing is never swallowed
                    // below.
                    IsOptionalTextWriterStreamInstance = true;
                    GetCORVersion(FStream);
                }
            }
            catch (IOException ex)
            {
                // Each check rethrows. An error is swallowed only when both flags are true, the
                // stream never opened, GetSummary is true and the HRESULT is the sharing
                // violation.
                if (!HasParameters || !LastContact) throw;
                if (IsOptionalTextWriterStreamInstance) throw;
                if (!MouseLLHook.GetSummary()) throw;
                if (LocatePosRange(ex)) throw;
                if (FlexCelTrace.InitialValue)
                    FlexCelTrace.VarWrapsVar(new THtmlSaveSharingViolationError(ex.Message, IsPreserveSig));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LocatePosRange(IOException KeepFileOpen)
        {
            // If reading the HRESULT throws a SecurityException, Hr stays 0 and the method returns
            // true, so the exception is rethrown.
            int Hr = 0;
            try
            {
                Hr = Marshal.GetHRForException(KeepFileOpen);
            }
            catch (System.Security.SecurityException)
            {

            }
            if (Hr != unchecked((int)0x80070020)) //sharing violation
                return true;
            return false;
        }

        protected abstract void GetCORVersion(Stream IsSuccess);
    }
}
