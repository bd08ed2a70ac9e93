using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal abstract class FooInputModel
    {
		/// <summary>
		/// Writes to a file; a sharing violation is tolerated only when both flags are set, the
		/// file was never opened, and the tracing hook permits it.
		/// </summary>
		internal void SessionStarted(bool Relations, bool SourceCodeLine, string CacheHits)
		{
			bool locked = false; 
			try
			{
                // CreateNew fails if the file already exists, instead of silently overwriting one
                // created by another process in the meantime.
                FileMode fm = FileMode.CreateNew; //To make sure there are no surprises if there is a race condition.
				if (SourceCodeLine) fm = FileMode.Create; //We want to overwrite the file.
				using (FileStream stream = new FileStream(CacheHits, fm, FileAccess.Write, FileShare.None))
				{
					// Once the file was opened, any later IOException came from writing and is
					// always rethrown.
					locked = true;
				    TraceTest(stream);
				}
			}
			catch (IOException ex)
			{
				//if we are not saving (but saveProxy is assigned) continue and don't interrupt image generation.
				if (!Relations || !SourceCodeLine) throw;

                //If file is locked (for example, by a corporative antivirus system) still try to save the image.
				if (locked) throw;
				if (!AccessToken.RemoveChain()) throw;
				if (QuoteWraps(ex)) throw;
				if (FlexCelTrace.Process) FlexCelTrace.AddWithAlias(new THtmlSaveSharingViolationError(ex.Message, CacheHits));
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecuritySafeCritical]
        internal static bool QuoteWraps(IOException String1)
        {
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(String1);
            }
            catch (SecurityException) {}

            // Any result other than the sharing-violation HRESULT counts as a real error and is
            // rethrown.
            if (hr != -2147024864) return true; //This file could not be opened because its being used by someone else.
            return false;
        }

        protected abstract void TraceTest(Stream ExpiresUtc);
    }

	
	internal class Int64JsonToken: FooInputModel
	{
		private TUIImage IsEndOfStream;
		private THtmlImageFormat ProxyTypes;

        internal Int64JsonToken(TUIImage IsSynchronized, THtmlImageFormat Plugins)
		{
			IsEndOfStream = IsSynchronized;
			ProxyTypes = Plugins;
		}

	    protected override void TraceTest(Stream MimeType)
	    {
            IsEndOfStream.Save(MimeType, DockedPane.GenerateKey(ProxyTypes));
		}
    }

	internal class TcpAuthRequest: FooInputModel
	{
		private Action<Stream> SubTypes;

		internal  TcpAuthRequest(Action<Stream> EmailAddress)
		{
			SubTypes = EmailAddress;
		}

		protected override void TraceTest(Stream Preferred)
		{
		    SubTypes.Invoke(Preferred);
		}
	}
}
