using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

#if (MONOTOUCH || ANDROID || WINDOWS_UWP || COREFX || IOS)
using Point = System.Int32;
#else
using Point = System.Drawing.Point;
#endif

#if (WPF)
using Rectangle = System.Int32;
#else
using Rectangle = System.Drawing.Rectangle;
#endif

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal abstract class TFileSaver
    {
        internal void SaveToFile(bool recoverable, bool overwriteOld, string fileName)
        {
            bool triedOpening = false;
            try
            {
                FileMode fileMode= FileMode.CreateNew;
                if (overwriteOld) fileMode = FileMode.Create;

                using (FileStream fs = new FileStream(fileName, fileMode, FileAccess.Write, FileShare.None))
                {
                    triedOpening = true;
                    SaveToStream(fs);
                }
            }
            catch (IOException ex)
            {
                if (!recoverable || !overwriteOld) throw;
                if (triedOpening) throw;
                if (!FlxUtils.HasUnmanagedPermissions()) throw;
                if (IsNotSharingViolation(ex)) throw;
                if (FlexCelTrace.HasListeners)
                {
                    FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, fileName));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Security.SecuritySafeCritical]
        internal static bool IsNotSharingViolation(IOException ex)
        {
            int hr = 0;
            try
            {
                hr = Marshal.GetHRForException(ex);
            }
            catch (System.Security.SecurityException)
            {
            }

            if (hr != -2147024864) return true;
            return false;
        }


        protected abstract void SaveToStream(Stream fs);     
    }


    internal class TImageFileSaver : TFileSaver
    {
        [Borrower]
        private readonly TUIImage SourceImage;
        private readonly THtmlImageFormat ImageFormat;

        internal TImageFileSaver(TUIImage image, THtmlImageFormat imageFormat)
        {
            SourceImage = image;
            ImageFormat = imageFormat;
        }

        protected override void SaveToStream(Stream fs)
        {
            SourceImage.Save(fs, THtmlEngine.GetImageType(ImageFormat));
        }
    }

    internal class TActionFileSaver : TFileSaver
    {
        private readonly Action<Stream> SaveAction;

        internal TActionFileSaver(Action<Stream> saveAction)
        {
            SaveAction = saveAction;
        }

        protected override void SaveToStream(Stream fs)
        {
            SaveAction(fs);
        }
    }
}
