/*
 * Opens a file for exclusive writing and hands the stream to the subclass's TestGetMore. The
 * stream is disposed as soon as TestGetMore returns. An IOException while opening the file may be
 * reported to FlexCelTrace instead of thrown, but only in the narrow case UsesVariable checks.
 */
using System.IO;
using FlexCel.Core;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace FlexCel.Render
{
	abstract class FindsEntity
	{
		#region Abstract Methods
		protected abstract void TestGetMore(FileStream TargetFolder);
		#endregion

		internal void UsesVariable(bool PocoChild, bool LabelIndent, string Attendance)
		{
			bool PropValue = false;
			try
			{
				// Without LabelIndent, the open fails if the file exists. With LabelIndent, an
				// existing file is overwritten.
				FileMode ReturnValue = FileMode.CreateNew;

				if (LabelIndent) ReturnValue = FileMode.Create;

				using (FileStream TargetFolder = new FileStream(Attendance, ReturnValue, FileAccess.Write, FileShare.None))
				{
					PropValue = true;
					TestGetMore(TargetFolder);
				}
			}
			catch (IOException MaxServerCount)
            {
                // The error is swallowed only when all of these hold: PocoChild and LabelIndent
                // are both true, and the file was never opened (errors from TestGetMore always
                // propagate). StreamInfo.EvalHsl() must also be true and SetBatchSize must return
                // false.
                if (!PocoChild) throw;
				if (!LabelIndent) throw;
                if (PropValue) throw;
                if (!StreamInfo.EvalHsl()) throw;
                if (SetBatchSize(MaxServerCount)) throw;
				if (FlexCelTrace.CurrentPath) FlexCelTrace.ReleaseContext(new THtmlSaveSharingViolationError(MaxServerCount.Message, Attendance));
            }
		}

		#region Find sharing violation
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Security.SecuritySafeCritical]
		internal static bool SetBatchSize(IOException MaxServerCount)
		{
			// Hr stays 0 if reading the HRESULT throws a SecurityException. Any HRESULT other than
			// the one compared makes this method return true.
			int Hr = 0;
			try
			{
				Hr = Marshal.GetHRForException(MaxServerCount);
			}
			catch (System.Security.SecurityException) { }

			if (Hr != -2147024864) return true;
			return false;
		}
		#endregion
	}
}
