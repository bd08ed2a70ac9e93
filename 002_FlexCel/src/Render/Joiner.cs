/*
 * Writes output to a file through the subclass's TriggerResumed. In one narrow case it turns a
 * failure to open the file into a traced error instead of an exception.
 */
using FlexCel.Core;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

namespace FlexCel.Render
{
    internal abstract class Joiner
    {
        protected abstract void TriggerResumed(Stream CaretOpacity);

        internal void BuildInQuery(bool SystemCore, bool DebugModule, string DigitsValue)
		{
            bool createdFile = false;
            try
            {
                FileMode dt = FileMode.CreateNew;
                // Without DebugModule, an existing file makes the open fail; with it, the file is
                // overwritten.
                if (DebugModule) dt = FileMode.Create;

                using (FileStream stream = new FileStream(DigitsValue, dt, FileAccess.Write, FileShare.None))
                {
                    createdFile = true;
                    TriggerResumed(stream);
                }
            }
            catch (IOException e)
            {
                // Every IOException is rethrown unless all of these hold: both flags are set, the
                // file was never opened, MarkFoldStart returns true and IntParse returns false.
                // Only then is it swallowed, and it is recorded only when FlexCelTrace.Cached is
                // set.
                if (!SystemCore || !DebugModule)	throw;
                if (createdFile)	throw;	//We have a good stream at this point. Just rethrow.

                if (!DataReportBase.MarkFoldStart())	throw;

                if (Joiner.IntParse(e)) throw;
                if (FlexCelTrace.Cached)
                {
                    FlexCelTrace.StoreDurably(new THtmlSaveSharingViolationError (e.Message, DigitsValue));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IntParse(IOException Converters)
        {
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(Converters);
            }
            catch (SecurityException) { }

            // Any other HRESULT returns true and makes the caller rethrow. That includes 0, which
            // is what hr keeps when GetHRForException throws SecurityException.
            if (hr != unchecked((int)0x80070020)) return true;

            return false;
        }
    }
}
