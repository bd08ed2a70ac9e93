/*
 * Writes output to a file through a subclass-supplied writer, with an option to skip the file
 * rather than fail when another process holds it open. DestroyCore opens the file and calls
 * AddBundles; one subclass saves an image in a chosen format, the other forwards the stream to a
 * callback.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.IO;
using FlexCel.Core;
using System.Runtime.InteropServices;

namespace FlexCel.Render
{
    internal abstract class TaskCheckpoint
    {
        protected abstract void AddBundles(Stream stream);

        internal void DestroyCore(bool allowSharingViolation, bool overwrite, string fileName)
        {
            bool fileCreated = false;
            try
            {
                // CreateNew fails if the file exists; overwrite switches to Create, which
                // truncates it.
                FileMode fm = FileMode.CreateNew;
                if (overwrite)  fm = FileMode.Create;
                using (FileStream fs = new FileStream(fileName, fm, FileAccess.Write, FileShare.None))
                {
                    // Set once the file is open, so an IOException raised while writing is always
                    // rethrown.
                    fileCreated = true;
                    AddBundles(fs);
                }
            }
            catch (IOException ex)
            {
                // The exception is swallowed only when sharing violations are allowed, overwrite
                // is on, the file never opened, unmanaged permissions exist and the HRESULT is a
                // sharing violation; the file is then left as it was and a trace entry is written
                // if anyone listens.
                if (!allowSharingViolation || !overwrite) throw;

                if (fileCreated) throw;
                if (!FlxUtils.HasUnmanagedPermissions()) throw;

                if (GoToFile2(ex)) throw;
                if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, fileName));

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecuritySafeCritical]
        internal static bool GoToFile2(IOException ex)
        {
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(ex);
            }
            catch (SecurityException)
            {
            }

            if (hr != unchecked((int)0x80070020)/* HRESULT_SHARING_VIOLATION */) return true;
            return false;
        }
    }

    internal class ListItemData : TaskCheckpoint
    {
        [Borrower]
        private readonly TUIImage Image;
        private readonly THtmlImageFormat ImageFormat;

        internal ListItemData(TUIImage image, THtmlImageFormat imageFormat)
        {
            Image = image;
            ImageFormat = imageFormat;
        }

        protected override void AddBundles(Stream stream)
        {
            Image.Save(stream, StringConstant.GetSettings4(ImageFormat));
        }
    }

    internal class ChromeManager:TaskCheckpoint
    {
        private readonly Action<Stream> Writer;
        internal ChromeManager(Action<Stream> writer)
        {
            Writer = writer;
        }

        protected override void AddBundles(Stream stream)
        {
            Writer(stream);
        }
    }
}
