/*
 * Writes output to a file through the WriteToken method that each subclass supplies: RootDest
 * saves an image and WriteMode calls a given delegate. BooleanNode.ResolveAlias opens the file and
 * decides which IOExceptions are rethrown and which become a trace warning and a skipped file.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace FlexCel.Render
{
    internal abstract class BooleanNode
    {
        protected BooleanNode()
        {
        }

        internal void ResolveAlias(bool allowSkip, bool overwrite, string fileName)
        {
            bool writeCreated = false;
            try
            {
                // CreateNew fails if the file exists; overwrite switches to Create, which replaces
                // the file.
                FileMode writeMode = FileMode.CreateNew;
                if (overwrite) writeMode = FileMode.Create;

                using (FileStream fs = new FileStream(fileName, writeMode, FileAccess.Write, FileShare.None))
                {
                    writeCreated = true;
                    WriteToken(fs);
                }
            }
            catch (IOException ex)
            {
                // An error is swallowed only when allowSkip and overwrite are both set, the file
                // was never opened, MapEntry.Input1() returns true and ScrollTo returns false.
                // Errors raised while writing always propagate.
                if (!allowSkip || !overwrite) throw;
                if (writeCreated) throw;

                if (!MapEntry.Input1()) throw;
                if (ScrollTo(ex)) throw;

                if (FlexCelTrace.Product) FlexCelTrace.WarningDisable(new THtmlSaveSharingViolationError(ex.Message, fileName));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecuritySafeCritical]
        internal static bool ScrollTo(IOException ex)
        {
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(ex);
            }
            catch (SecurityException)
            {
            }
            // Returns false only for HRESULT 0x80070020. Any other code, including the 0 left when
            // GetHRForException throws SecurityException, returns true and makes the caller
            // rethrow.
            if (hr != unchecked((int)0x80070020)) return true;
            return false;
        }

        protected abstract void WriteToken(Stream stream);
    }

    internal class RootDest : BooleanNode
    {
        private TUIImage Image;
        private THtmlImageFormat ImageFormat;

        internal RootDest(TUIImage image, THtmlImageFormat imageFormat)
        {
            Image = image;
            ImageFormat = imageFormat;
        }

        protected override void WriteToken(Stream stream)
        {
            Image.Save(stream, ResolveResult.Supervise(ImageFormat));
        }
    }

    internal class WriteMode : BooleanNode
    {
        private Action<Stream> Writer;

        internal WriteMode(Action<Stream> writer)
        {
            Writer = writer;
        }

        protected override void WriteToken(Stream stream)
        {
            Writer(stream);
        }
    }
}
