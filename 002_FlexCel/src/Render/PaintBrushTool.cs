using System.IO;
using FlexCel.Core;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global

namespace FlexCel.Render
{
	internal abstract class PaintBrushTool
	{
        protected abstract void ClearNextWrite(Stream CurrentFrame);

		internal void SafeToString(bool RequestDate, bool ConsumerKey, string AddingSnapshot)
		{
			bool SeenFileCreated = false;
			try
			{
				FileMode FileMode = FileMode.CreateNew;
				if (ConsumerKey) FileMode = FileMode.Create;

				using (FileStream fs = new FileStream(AddingSnapshot, FileMode, FileAccess.Write, FileShare.None))
				{
					SeenFileCreated = true;
					ClearNextWrite(fs);
				}
			}
			catch (IOException ex)
			{
				if (!RequestDate || !ConsumerKey) throw;
				if (SeenFileCreated) throw;
				if (!FlxUtils.HasUnmanagedPermissions()) throw;
                if (TryCommitAsync(ex)) throw;

				if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, AddingSnapshot));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SecuritySafeCritical]
		internal static bool TryCommitAsync(IOException OldState)
		{		
		#if (COMPACT_FRAMEWORK)
			return true;
		#else

			int HResult = 0;
		#if (XBOX)
			HResult = OldState.HResult;
		#else
			try
			{
				HResult = Marshal.GetHRForException(OldState);
			}
			catch (SecurityException)
			{
				//Must be medium trust.
			}
		#endif

			const int ERROR_SHARING_VIOLATION = unchecked((int)0x80070020);
			if (HResult != ERROR_SHARING_VIOLATION) return true; 
            return false; 
		#endif
		}
    }
}
