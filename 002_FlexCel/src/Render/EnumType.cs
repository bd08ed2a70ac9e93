/*
 * Writes a file through an abstract step: IsBranch opens the path, passes the stream to the
 * subclass's GetLineEnd and closes it, and on some I/O failures it writes a trace instead of
 * throwing. A failure is only swallowed when both flags are set, the file was never opened,
 * XshdElement.WithSchedule() returns true and the error's HRESULT matches the one AlternateText
 * checks.
 */
using FlexCel.Core;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlexCel.Render
{
    internal abstract class EnumType
    {
        protected abstract void GetLineEnd(Stream TypeRequested);

        internal void IsBranch(bool Transition, bool IsUnmanaged, string SourceContext)
        {
            bool fileOpened = false;

            try
            {
                FileMode mode = FileMode.CreateNew;
                // CreateNew fails if the file already exists; Create overwrites it.
                if (IsUnmanaged) mode = FileMode.Create;

                using (FileStream stream = new FileStream(SourceContext, mode, FileAccess.Write, FileShare.None))
                {
                    fileOpened = true;

                    GetLineEnd(stream);
                }
            }
            catch (IOException e)
            {
                if (!Transition || !IsUnmanaged) throw;
                if (fileOpened) throw; //Error is real.

                if (!XshdElement.WithSchedule()) throw;
                if (AlternateText(e)) throw;

                if (FlexCelTrace.AsObjectId) FlexCelTrace.WriteNull(new THtmlSaveSharingViolationError(e.Message, SourceContext));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), SecuritySafeCritical]
        internal static bool AlternateText(IOException CheckSum)
        {
            int hResult = 0;

            try
            {
                hResult = Marshal.GetHRForException(CheckSum);
            }
            catch (SecurityException)
            {
            }

            // Returns true, meaning rethrow, for every other HRESULT, including the 0 left when
            // GetHRForException raised SecurityException.
            if (hResult != -2147024864) return true;
            return false;
        }
    }
}
