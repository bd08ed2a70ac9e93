using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Represents a class that can serialize its data to a file.
    /// </summary>
    internal abstract class CharSerializer
    {
        /// <summary>
        /// Override this to send data to the stream.
        /// </summary>
        abstract protected void AllSettings1(Stream stream);

        /// <summary>
        /// Saves the data to a file.
        /// </summary>
        internal void ParseSingle(bool stopOnError, bool overWrite, string file)
        {
            // Set once the stream opens. After that point a failure comes from writing, not from
            // the lock, so it is rethrown.
            bool fileExists = false;
            try
            {
                // CreateNew fails when the file exists. Create truncates it.
                FileMode openMode = FileMode.CreateNew;
                if (overWrite)
                {
                    openMode = FileMode.Create;
                }
                using (FileStream fs = new FileStream(file, openMode, FileAccess.Write, FileShare.None))
                {
                    fileExists = true;
                    AllSettings1(fs);
                }
            }
            catch (IOException ex)
            {
                // Only with stopOnError and overWrite both set can an open failure be swallowed.
                // Even then, just a sharing violation is swallowed, and only with unmanaged
                // permissions to read its HRESULT. The skipped save is reported to trace
                // listeners.
                if (!stopOnError || !overWrite) throw;

                if (fileExists) throw;

                //if we are running in a partial trust environment, we can not create files, so we get an excaption when calling FileMode.CreateNew
                //If OverWrite is true, there can be multiple reasons for an exception
                //and just throwing an exception is not user friendly.

                if (!FlxUtils.HasUnmanagedPermissions()) throw;

                if (IsFileAccessError(ex)) throw;

                if (FlexCelTrace.HasListeners)
                {
                    FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, file));
                }

            }
 
        }

		/// <summary>
		/// Returns true for any failure other than a sharing violation. If the HRESULT cannot be
		/// read, hr stays 0 and the result is true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining), SecuritySafeCritical]
        internal static bool IsFileAccessError(IOException ex)
        {
            const int SharingViolationHResult = unchecked((int)0x80070020);
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(ex);
            }
            catch (SecurityException)
            {

            }

            if (hr != SharingViolationHResult)
            {
                return true;
            }
            return false;
        }

    }

    internal class GraphQuery : CharSerializer
    {
        [Borrower]
        private readonly TUIImage image;
        private readonly THtmlImageFormat arg;

        internal GraphQuery(TUIImage image, THtmlImageFormat arg)
        {
            this.image = image;
            this.arg = arg;
        }

        protected override void AllSettings1(Stream stream)
        {
            image.Save(stream, CachedMethods.MakeOptions(arg));
        }

    }

    internal class TypeDefTable : CharSerializer
    {
        private readonly Action<Stream> serializeMethod;

        internal TypeDefTable(Action<Stream> serializeMethod)
        {
            this.serializeMethod = serializeMethod;
        }

        protected override void AllSettings1(Stream stream)
        {
            serializeMethod(stream);
        }
    }
}
