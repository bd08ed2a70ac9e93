/*
 * Writes content to a file through a subclass's AddIssue, choosing whether an existing file may be
 * replaced and, in one narrow case, swallowing a failure to open it. ClientType supplies the
 * content as a delegate.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#pragma warning disable 1591  // Missing XML comment 

namespace FlexCel.Render
{
	#region GraphVizNode
	internal abstract class GraphVizNode
	{
		protected abstract void AddIssue(Stream Localities);

		protected GraphVizNode()
		{} //to prevent users creating it on their own.

		/// <summary>
		/// Cancelled selects FileMode.Create, which replaces an existing file, instead of
		/// CreateNew, which fails if it exists. An IOException is only traced, not thrown, when
		/// both flags are set, the file never opened, ActionFilter.BeforeStart() returns true and
		/// the HRESULT is 0x80070020.
		/// </summary>
		internal void Except(bool SmallThumbnail, bool Cancelled, string Sublocation)
		{
			bool WriteOk = false;
			try
			{
				FileMode Mode = FileMode.CreateNew;
				if (Cancelled) Mode = FileMode.Create;

				using(FileStream Str = new FileStream(Sublocation, Mode, FileAccess.Write, FileShare.None))
				{
					// Set once the file is open, so any exception raised while AddIssue writes is
					// rethrown.
					WriteOk = true;
					AddIssue(Str);
				}
			}
			catch (IOException e)
			{
				if (!SmallThumbnail || !Cancelled) throw;
				if (WriteOk) throw; //if we already wrote something, we cannot cancel.
				if (!ActionFilter.BeforeStart()) throw;
				if (AtomDollar1(e)) throw;
				if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new THtmlSaveSharingViolationError(e.Message, Sublocation));
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecuritySafeCritical]
        internal static bool AtomDollar1(IOException TextLength)
        {
            // Returns true, meaning rethrow, for any other HRESULT, including 0 left when reading
            // it raised a SecurityException.
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(TextLength);
            }
            catch (SecurityException) { }

            if (hr != unchecked((int)0x80070020)) return true;


            return false;
        }

    } 
	#endregion


	#region ClientType
	internal class ClientType : GraphVizNode
	{
		private Action<Stream> LoBounds;
		
		internal ClientType(Action<Stream> Variables)
		{
			LoBounds = Variables;
		}

		#region IOutput Members

		protected override void AddIssue(Stream RunCommandFunc)
		{
			LoBounds(RunCommandFunc);
		}

		#endregion
	}
	#endregion
}
