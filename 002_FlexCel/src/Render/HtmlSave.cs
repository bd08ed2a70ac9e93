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
    internal abstract class SingleVNode
    {
        internal void GenProtoLight(bool recoverable, bool overwriteOld, string fileName)
        {
            bool triedOpening = false;
            try
            {
                FileMode fileMode= FileMode.CreateNew;
                if (overwriteOld) fileMode = FileMode.Create;

                using (FileStream fs = new FileStream(fileName, fileMode, FileAccess.Write, FileShare.None))
                {
                    triedOpening = true;
                    SetRVA(fs);
                }
            }
            catch (IOException ex)
            {
                if (!recoverable || !overwriteOld) throw;
                if (triedOpening) throw;
                if (!FlxUtils.HasUnmanagedPermissions()) throw;
                if (RoundUp(ex)) throw;
                if (FlexCelTrace.HasListeners)
                {
                    FlexCelTrace.Write(new THtmlSaveSharingViolationError(ex.Message, fileName));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Security.SecuritySafeCritical]
        internal static bool RoundUp(IOException ex)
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


        protected abstract void SetRVA(Stream fs);     
    }


    internal class LeafOEM2 : SingleVNode
    {
        [Borrower]
        private readonly TUIImage SourceImage;
        private readonly THtmlImageFormat ImageFormat;

        internal LeafOEM2(TUIImage image, THtmlImageFormat imageFormat)
        {
            SourceImage = image;
            ImageFormat = imageFormat;
        }

        protected override void SetRVA(Stream fs)
        {
            SourceImage.Save(fs, THtmlEngine.EnterBlock(ImageFormat));
        }
    }

    internal class Lifted : SingleVNode
    {
        private readonly Action<Stream> SaveAction;

        internal Lifted(Action<Stream> saveAction)
        {
            SaveAction = saveAction;
        }

        protected override void SetRVA(Stream fs)
        {
            SaveAction(fs);
        }
    }
}
