/*
 * Formatting and file helpers for PDF output. AttrManyRegSym pairs an action value with an
 * optional font name. PairingHeap turns numbers, colours, rectangles, arrays and bytes into PDF
 * text using the invariant culture, so the output does not depend on the machine's locale.
 * MinimalCorlib looks up a font file by name and style under a lock and reads it into a chunked
 * byte array.
 */
using System.IO;
using System.Text;
using System.Globalization;
using System;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    #region Attribute Records

    internal struct AttrManyRegSym
    {
        public TUnlicensedFontAction PairRegex;
        public string FdReservedMask;

        internal string ParseInt32()
        {
            // A null or empty name falls back to Arial.
            if (!string.IsNullOrEmpty(FdReservedMask))
            {
                return FdReservedMask;
            }
            return "Arial";
        }

        /// <summary>
        /// By default PairRegex is Error and the name is null, so ParseInt32 gives Arial.
        /// </summary>
        internal static AttrManyRegSym GetCursorPos()
        {
            return new AttrManyRegSym()
            {
                PairRegex = TUnlicensedFontAction.Error,
                FdReservedMask = null
            };
        }
    }        
	#endregion

}

namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal static class PairingHeap
    {
        public static string Conditions(double PrimaryKeySql)
        {
            // Values are clamped to plus or minus 4000000 and written with at most four decimals,
            // dropping trailing zeros: 12.345678 gives 12.3457, 5000000 gives 4000000, and 2.5
            // gives 2.5.
            if (PrimaryKeySql > 4000000) PrimaryKeySql = 4000000;
            if (PrimaryKeySql < -4000000) PrimaryKeySql = -4000000;
            string PrimaryKey = PrimaryKeySql.ToString("0.####", CultureInfo.InvariantCulture);
            // Tiny negative values round to minus zero under this format, so they are written as
            // 0.
            if (PrimaryKey == "-0") return "0";

            return PrimaryKey;
        }

        /// <summary>
        /// Same formatting as Conditions but without the clamp.
        /// </summary>
        public static string ToMemberGetter(double TheBool1)
        {
            string ReturnValue = TheBool1.ToString("0.####", CultureInfo.InvariantCulture);
            if (ReturnValue == "-0") return "0";

            return ReturnValue;
        }

        public static string GenerateKey(long AuthorAge)
        {
            return AuthorAge.ToString(CultureInfo.InvariantCulture);
        }

        public static string AfterUninstall(TUIColor Producers)
        {
            // Channels are scaled from 0-255 to 0-1; for example, R 255, G 128, B 0 gives 1 0.502
            // 0.
            return Conditions(Producers.R / 255.0) + " " + Conditions(Producers.G / 255.0) + " " + Conditions(Producers.B / 255.0);
        }

        /// <summary>
        /// Writes Left, Top, Right and Bottom, wrapped in array tokens only when the flag is true.
        /// </summary>
        public static string UnaryOperator(TUIRectangle ValidatorType, bool IsWindows)
        {
            StringBuilder Result = new StringBuilder();
            if (IsWindows) Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            Result.Append(Conditions(ValidatorType.Left));
            Result.Append(' ');
            Result.Append(Conditions(ValidatorType.Top));
            Result.Append(' ');
            Result.Append(Conditions(ValidatorType.Right));
            Result.Append(' ');
            Result.Append(Conditions(ValidatorType.Bottom));
            if (IsWindows) Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return Result.ToString();
        }


        /// <summary>
        /// Like UnaryOperator, but with Width and Height in place of Right and Bottom.
        /// </summary>
        public static string GetLCID(TUIRectangle EndLine, bool CachedChunks)
        {
            StringBuilder Result = new StringBuilder();
            if (CachedChunks) Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            Result.Append(Conditions(EndLine.Left));
            Result.Append(' ');
            Result.Append(Conditions(EndLine.Top));
            Result.Append(' ');
            Result.Append(Conditions(EndLine.Width));
            Result.Append(' ');
            Result.Append(Conditions(EndLine.Height));
            if (CachedChunks) Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return Result.ToString();
        }

        public static string ParseUndefined(double[] Template, bool Acknowledged)
        {
            StringBuilder Result = new StringBuilder();
            if (Acknowledged)
            {
                Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            }
            // Items are separated by single spaces with no trailing space; an empty array gives
            // just the brackets, or an empty string without them.
            for (int i = 0; i < Template.Length; i++)
            {
                Result.Append(Conditions(Template[i]));
                if (i < Template.Length - 1) Result.Append(' ');
            }
            if (Acknowledged) Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

            return Result.ToString();
        }

        public static string TrickyCast2(int[] CompiledType, bool Annotations)
        {
            StringBuilder Result = new StringBuilder();
            if (Annotations)
            {
                Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            }
            for (int i = 0; i < CompiledType.Length; i++)
            {
                Result.Append(GenerateKey(CompiledType[i]));
                if (i < CompiledType.Length - 1) Result.Append(' ');
            }
            if (Annotations) Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

            return Result.ToString();
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, optionally inside angle brackets: bytes 0x0A
        /// and 0xFF give &lt;0AFF&gt;. The initial capacity covers two characters per byte plus the
        /// delimiters.
        /// </summary>
        public static string ColumnText16(byte[] Traits, bool ShowMinButton)
        {
            StringBuilder Result = new StringBuilder(Traits.Length * 2 + 4);

            if (ShowMinButton) Result.Append('<');
            for (int i = 0; i < Traits.Length; i++)
            {
                Result.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", Traits[i]);
            }
            if (ShowMinButton) Result.Append('>');                        
            return Result.ToString();
        }
    }
}

namespace FlexCel.Pdf
{
    using FlexCel.Core;

    internal static class MinimalCorlib
    {
        /// <summary>
        /// A single lookup object shared by all callers, with calls to it serialised through
        /// ProcedureName.
        /// </summary>
        private static readonly CryptoKeyRow PopReceipt = new CryptoKeyRow();
        private static readonly object ProcedureName = new object();

        public static TChunkByteArray TryGetEntry(TUIFont HardwareId, string MaxHistory, TPdfFontFolderNotFoundAction Backend)
        {
            string FontFile;
            lock (ProcedureName)
            {
                // Only the lookup is locked; the file itself is read outside the lock.
                FontFile = PopReceipt.GetStatusAfter(MaxHistory, HardwareId.Name, HardwareId.Style, Backend);
            }

            // A null lookup result is reported as ErrFontNotFound with the font name.
            if (FontFile == null)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, HardwareId.Name);
            }

            return LineRight(FontFile);
        }

        public static TChunkByteArray LineRight([Keep] string Path)
        {
            // FileShare.ReadWrite lets the file be opened even while other handles have it open
            // for reading or writing.
            using (FileStream Local_fs = new FileStream(Path, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite))
            {
                // The buffer is sized to the whole file up front; Walk passes each chunk buffer to
                // the delegate, which asks the read call to fill that buffer's full length.
                TChunkByteArray Bytes = new TChunkByteArray((int)Local_fs.Length);
                Bytes.Walk(delegate(byte[] LoggingRules) { Sh.Read(Local_fs, LoggingRules, 0, LoggingRules.Length); });
                return Bytes;
            }
        }
    }
}
