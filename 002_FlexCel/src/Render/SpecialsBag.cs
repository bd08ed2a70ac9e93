/*
 * Base for objects that write content to a file. FromUnixTime opens the file and hands the stream
 * to the subclass's AppendTypeName, and under narrow conditions it reports a sharing-violation
 * IOException as a trace message instead of throwing.
 */
#region Using directives

using System.Drawing.Imaging;
using System.IO;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
	#region SpecialsBag
	internal abstract class SpecialsBag
	{
		protected abstract void AppendTypeName(Stream s);

		internal void FromUnixTime(bool optional, bool hasFileCreationMode, string filename)
		{
			bool created = false;
			try
			{
				// CreateNew fails if the file already exists; Create, chosen by
				// hasFileCreationMode, overwrites it.
				FileMode fileMode = FileMode.CreateNew;
				if (hasFileCreationMode)
				{
					fileMode = FileMode.Create;
				}

				using (FileStream remoteStream = new FileStream(filename, fileMode, FileAccess.Write, FileShare.None))
				{
					created = true;
					AppendTypeName(remoteStream);
				}
			}
			catch (IOException requestFailure)
			{
				// The error is swallowed only when optional and hasFileCreationMode are both set,
				// the file was never opened, CV_LVARFLAGS.HIWORD() is true and SyncUp reports a
				// sharing violation; every other case rethrows.
				if (!optional || !hasFileCreationMode) throw;
				if (created) throw;
				if (!CV_LVARFLAGS.HIWORD()) throw;
				if (SyncUp(requestFailure)) throw;

				if (FlexCelTrace.Language) FlexCelTrace.IsRedirectable(new THtmlSaveSharingViolationError(requestFailure.Message, filename));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool SyncUp(IOException requestFailure)
		{
			// hrCode stays 0 if reading the HRESULT throws a SecurityException, which counts as no
			// sharing violation and so leads to a rethrow.
			int hrCode = 0;
			try
			{
				hrCode = System.Runtime.InteropServices.Marshal.GetHRForException(requestFailure);
			}
			catch (System.Security.SecurityException) 
			{}

			if (hrCode != unchecked((int)0x80070020)) return true; //ERROR_SHARING_VIOLATION

			return false;
		}
	}
	#endregion
}
