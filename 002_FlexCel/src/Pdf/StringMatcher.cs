/*
 * Loads a font's file into memory. UsesFormatter resolves the file name through the caller's
 * JobFile, or a shared one when none is given. AddValue then reads the whole file into a
 * TChunkByteArray sized to the file length.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf;

	internal static class StringMatcher
	{
		public static TChunkByteArray UsesFormatter(TUIFont Font, string SupportedFootnote, TPdfFontFolderNotFoundAction fontFolderNotFoundAction, JobFile TryAgain)
		{
			string fileName;
			if (TryAgain != null)
				fileName  = TryAgain.ParseFormData(SupportedFootnote, Font.Name, Font.Style, fontFolderNotFoundAction);
			else
				lock (LastLeft)
				{
					// The shared resolver is called under a lock, so concurrent callers reach it
					// one at a time.
					fileName  = MockLogger.ParseFormData(SupportedFootnote, Font.Name, Font.Style, fontFolderNotFoundAction);
				}

			// A font that cannot be resolved is reported as ErrFontNotFound with the font name.
			if (fileName == null)
				PdfMessages.ThrowException(PdfErr.ErrFontNotFound, Font.Name);

			return AddValue(fileName);
		}

        public static TChunkByteArray AddValue([Keep]string Path)
        {
            // FileShare.ReadWrite lets the file open even while other processes have it open for
            // writing.
            using (FileStream Local_fs = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                TChunkByteArray ret = new TChunkByteArray((int)Local_fs.Length);
                ret.Walk(delegate(byte[] buff)
                    {
                        Sh.Read(Local_fs, buff, 0, buff.Length);
                    });
                return ret;
            }
        }
        private static readonly JobFile MockLogger = new JobFile();
		private static readonly Lock LastLeft = new Lock();
    }
